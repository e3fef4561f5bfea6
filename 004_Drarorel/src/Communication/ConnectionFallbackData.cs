/*
 * Derives from CustomTable and offers four Add overloads, taking an int or string code with a
 * string or int value.
 */
using Drarorel.Collections;

namespace Drarorel.Communication
{
	public class ConnectionFallbackData : CustomTable
	{
		public ConnectionFallbackData()
		{
		}

		public void Add(int code, string value)
		{
		}

		public void Add(int code, int value)
		{
		}

		public void Add(string code, string value)
		{
		}

		public void Add(string code, int value)
		{
		}
	}
}
