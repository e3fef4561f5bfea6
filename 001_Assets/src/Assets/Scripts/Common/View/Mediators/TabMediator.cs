/*
 * Tab content that records its tab position and offers a reset hook.
 */
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;

namespace Assets.Scripts.Common.View.Mediators
{
	public class TabMediator : ProductsMediator
	{		
		public int TabIndex;
		
		public virtual void Reset()
		{}
	}
}
