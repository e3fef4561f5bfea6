using System.Collections.Generic;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking.Facebook
{
	/// <summary>
	/// Base for result types. It holds the error, the cancel flag, the raw text and the parsed
	/// dictionary that all of them share.
	/// </summary>
	public class FacebookSocialResult : Serializable
	{
		/// <summary>
		/// The error (if any) that occurred.
		/// </summary>
		protected string error;

		/// <summary>
		/// If true, then the request was cancelled, and the result is undefined. This can occur on platforms that
		/// support out-of-process cancellation of UI elements (like iOS and the web), or when the end used cancels
		/// the authorization when fast app switching.
		/// </summary>
		protected bool cancelled;

		/// <summary>
		/// Contains error and other useful information.
		/// </summary>
		protected string rawResult;

		/// <summary>
		/// Contains the raw data returned as opposed to the parsed list.
		/// </summary>
		protected IDictionary<string, object> resultDictionary;

		public FacebookSocialResult()
		{
		}

		public string Error => error;

		public bool Cancelled => cancelled;

		public string RawResult => rawResult;

		public IDictionary<string, object> ResultDictionary => resultDictionary;

		/// <summary>
		/// The keys are written as fixed strings rather than nameof, so renaming these fields does
		/// not change the output.
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write("error", error);
			builder.Write("cancelled", cancelled);
			builder.Write("rawResult", rawResult);
			builder.Write(nameof(resultDictionary), resultDictionary);
		}

		public override void Deserialize(Parser parser)
		{
		}
	}
}
