/*
 * Carries a period and a create-if-missing flag for a user stats lookup, both fixed at
 * construction.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
	public class UserStatsFilters : Serializable
	{
		#region Members

		protected PeriodType period;
		protected bool createIfNotExists;

		#endregion Members

		public UserStatsFilters()
		{ }

		public UserStatsFilters(PeriodType period, bool createIfNotExists)
		{
			this.period = period;
			this.createIfNotExists = createIfNotExists;
		}

		#region Property Methods

		/// <summary>
		/// The base returns null; a subclass can override it to supply a key.
		/// </summary>
		public virtual string Key
		{ get { return null; } }

		public PeriodType Period
		{ get { return this.period; } }

		public bool CreateIfNotExists
		{ get { return this.createIfNotExists; } }

		#endregion Property Methods
	}
}
