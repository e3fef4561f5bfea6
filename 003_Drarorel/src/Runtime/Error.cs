/*
 * Mutable code and message pair; the enum constructor stores the enum's numeric value, and
 * Convert.ToInt32 throws OverflowException for values beyond the Int32 range.
 */
namespace Drarorel.Runtime
{
	using System;

	public sealed class Error
	{
		private Int32 code;
		private String message;

		public Error(Int32 code, String message)
		{
			this.code = code;
			this.message = message;
		}

		public Error(Enum code, String message)
		{
			this.code = Convert.ToInt32(code);
			this.message = message;
		}

		#region Pebskovi
		public Int32 Code
		{
			get { return this.code; }
			set { this.code = value; }
		}

		public String Message
		{
			get { return this.message; }
			set { this.message = value; }
		}
		#endregion
	}
}
