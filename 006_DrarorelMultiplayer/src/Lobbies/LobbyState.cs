/*
 * Extends the lobby state model with one extra string. Serialize and Deserialize handle it under
 * the key "test", after the base fields.
 */
using System;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Lobbies
{
	public class LobbyState : LobbyStateModel
	{
		private string test;

		public LobbyState ()
		{
		}

		/// <summary>
		/// Timeout and group go to the base model, and only test is kept here.
		/// </summary>
		public LobbyState (TimeSpan timeout, string group, string test) : base (timeout, group)
		{
			this.test = test;
		}


		public string Test
		{
			get { return test; }
			set { test = value; }
		}

		public override void Serialize (Builder builder)
		{
			base.Serialize (builder);
			builder.Write ("test", test);
		}

		public override void Deserialize (Parser parser)
		{
			base.Deserialize (parser);
			test = parser.ReadString ("test", false);
		}
	}
}
