/*
 * Declares an empty serializable type with only a parameterless constructor.
 */
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;

namespace Drarorel.Multiplayer.Users
{
	public class Friend : Serializable
	{
		public Friend() { }
	}
}
