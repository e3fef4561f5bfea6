/*
 * Holds the pool game's profile data and moves it through the serialization Builder and Parser
 * under the keys stages, skillShots and breakshotAmplifier. Neither collection is ever null: the
 * constructor starts both empty, and Deserialize swaps a missing collection for an empty one.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Game
{
	/// <summary>
	/// The pool game's profile content (Application.GetGame): its stages, the skill-shot table and
	/// the break-shot power amplifier.
	/// </summary>
	public class GameProfile : ISerializable
	{
		private Collection<Stage> stages;
		private Collection<SkillShot> skillShots;
		private float breakshotAmplifier;

		public GameProfile()
		{
			stages = new Collection<Stage>();
			skillShots = new Collection<SkillShot>();
		}

		public Collection<Stage> Stages
		{
			get { return stages; }
		}

		public Collection<SkillShot> SkillShots
		{
			get { return skillShots; }
		}

		public float BreakshotAmplifier
		{
			get { return breakshotAmplifier; }
		}

		public void Serialize(Builder builder)
		{
			builder.WriteCollection("stages", stages);
			builder.WriteCollection("skillShots", skillShots);
			builder.Write("breakshotAmplifier", breakshotAmplifier);
		}

		public void Deserialize(Parser parser)
		{
			// Keys must equal those Serialize writes, or a round trip drops the collections and
			// leaves them empty.
			stages = parser.ReadCollection<Stage>("stages") ?? new Collection<Stage>();
			skillShots = parser.ReadCollection<SkillShot>("skillShots") ?? new Collection<SkillShot>();
			breakshotAmplifier = parser.ReadSingle("breakshotAmplifier");
		}
	}
}
