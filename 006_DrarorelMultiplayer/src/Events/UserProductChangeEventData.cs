/*
 * Pairs a user ID with a UserProduct as event data. The two-argument constructor sets both, and
 * serialization maps them to keys uid and p; the properties are read-only.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;
using Drarorel.Multiplayer.Users;

namespace Drarorel.Multiplayer.Events
{
	[Serializable]
	public class UserProductChangeEventData : Serializable, IEventData
	{		
		private long userID;
		public long UserID {
			get { return userID; }
		}
		
		private UserProduct product;
		public UserProduct Product {
			get { return product; }
		}
		
		public UserProductChangeEventData() {}
		
		public UserProductChangeEventData(long userID, UserProduct product) {
			this.userID = userID;
			this.product = product;
		}

		#region IConvertibleSerializable implementation
		
        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			userID = parser.ReadInt64("uid");
			// The product is read as a nested UserProduct object under key p, matching the Write
			// call in Serialize.
			product = parser.Read<UserProduct>("p");
		}
		
        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("uid", userID);
			builder.Write("p", product);
		}
		#endregion
	}
}
