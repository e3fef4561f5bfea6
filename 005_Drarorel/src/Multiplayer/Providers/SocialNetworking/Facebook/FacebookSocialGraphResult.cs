/*
 * Holds the result of a graph call, adding a parsed list to the shared Facebook result fields; the
 * one-argument constructor records only an error.
 */
using System.Collections.Generic;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking.Facebook
{
	public class FacebookSocialGraphResult : FacebookSocialResult
	{
		private IList<object> resultList;

		public FacebookSocialGraphResult(string error)
		{
			this.error = error;
		}

		public FacebookSocialGraphResult(string error, bool cancelled, string rawResult, IDictionary<string, object> resultDictionary, IList<object> resultList)
		{
			this.error = error;
			this.cancelled = cancelled;
			this.rawResult = rawResult;
			this.resultDictionary = resultDictionary;
			this.resultList = resultList;
		}

		public IList<object> ResultList => resultList;

		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);
			// The list is written after the base fields, under the key "resultList".
			builder.Write(nameof(resultList), resultList);
		}

		public override void Deserialize(Parser parser)
		{
		}
	}
}
