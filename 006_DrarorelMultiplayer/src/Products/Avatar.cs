/*
 * Represents an avatar product built from a UserProduct or given directly. Category and
 * AvatarProfile are read lazily from the inherited profile table and cached on first access.
 */
using Drarorel.Serialization;
using Drarorel.Collections;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Games;

namespace Drarorel.Multiplayer.Products
{
	public class Avatar : GameProduct {
		private AvatarCategory category = AvatarCategory.Unknown;

		private long userProductID;
		
		public long UserProductID {
			get { return userProductID; }
			set { userProductID = value; }
		}
		
		public AvatarCategory Category {
			get {
				if (this.category == AvatarCategory.Unknown) {
					// Unknown acts as the "not loaded" marker, so the profile is queried only
					// while the category is still Unknown.
					this.category = this.profile.GetEnum<AvatarCategory>("category");
				}
				return this.category;
			}
		}

		private PoolAvatar avatarProfile = null;
		
		public PoolAvatar AvatarProfile {
			// Converts the avatarProfile table to JSON and parses that into a PoolAvatar, then
			// caches the result; the setter replaces the cached value.
			get { return this.avatarProfile ?? (this.avatarProfile = Serializer.FromJson<PoolAvatar>(Serializer.ToJson(this.profile.GetValue<CustomTable>("avatarProfile")))); }
			set { this.avatarProfile = value; }
		}

		public bool ProfileEquals(PoolAvatar p) {
			// Compares the string forms of the two profiles, not references; this forces the lazy
			// load first.
			return this.AvatarProfile.ToString() == p.ToString();
		}
		
		public Avatar() {}

		public Avatar(UserProduct userProduct) {
			this.id = userProduct.ProductID;
			this.userProductID = userProduct.ID;
			this.lifetime = userProduct.CurrentValue;
			this.profile = CustomTable.Parse(userProduct.Profile);
		}

		public Avatar(short id, AvatarCategory category, PoolAvatar avatarProfile) {
			this.id = id;
			this.category = category;
			this.avatarProfile = avatarProfile;
		}
	}
}
