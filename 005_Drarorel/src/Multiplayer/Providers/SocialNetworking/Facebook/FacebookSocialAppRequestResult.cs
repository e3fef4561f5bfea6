/*
 * Wraps the outcome of an app request. The failure form keeps an error text and a cancel flag; the
 * success form keeps the raw reply, its parsed dictionary, the request ID and the recipients.
 */
using System.Collections.Generic;
using Drarorel.SDK.Utilities;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking.Facebook
{
	public class FacebookSocialAppRequestResult : FacebookSocialResult
	{
		private string requestID;
		private IEnumerable<string> to;

		public FacebookSocialAppRequestResult(string error, bool cancelled)
		{
			this.error = error;
			this.cancelled = cancelled;
		}

		public FacebookSocialAppRequestResult(string rawResult, IDictionary<string, object> resultDictionary, string requestID, IEnumerable<string> to)
		{
			this.rawResult = rawResult;
			this.resultDictionary = resultDictionary;
			this.requestID = requestID;
			this.to = to;
		}

		public string RequestID => requestID;

		public IEnumerable<string> To => to;

		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);

			builder.Write("requestID", requestID);
			// Recipients are flattened to one text: "a" and "b" give "a, b", and null gives an
			// empty string.
			builder.Write("to", to == null ? string.Empty : string.Join(", ", CollectionHelpers.ToArray(to)));
		}

		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);
		}
	}
}
