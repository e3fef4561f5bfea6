using Drarorel.Collections;
using Drarorel.Events;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Services;
using Drarorel.Utilities;
using System;

namespace Drarorel.Multiplayer.Users
{
	/// <summary>
	/// Serializable placeholder with no fields of its own.
	/// </summary>
	public class Friend : Serializable
	{
		public Friend() { }
	}
}
