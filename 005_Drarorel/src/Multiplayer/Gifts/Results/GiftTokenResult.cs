/*
 * Carries a gift token ID back as a result, adding it to whatever the Result base class
 * serializes.
 */
using Drarorel.Multiplayer.Games;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Gifts.Results
{
    public class GiftTokenResult : Result<GiftTokenResult, GameErrorType>
    {
        private string tokenID;

        public GiftTokenResult()
        {
        }

        public GiftTokenResult(string token)
        {
            tokenID = token;
        }

        public string TokenID
        {
            get { return tokenID; }
        }

        /// <summary>
        /// The base fields go first, then the ID under the key "token", which Deserialize reads
        /// back by the same name.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);

            builder.Write("token", tokenID);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);

            tokenID = parser.ReadString("token", false);
        }
    }
}
