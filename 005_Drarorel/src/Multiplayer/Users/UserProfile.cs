/*
 * CustomTable subclass for a user's public profile; its own Serialize and Deserialize do nothing,
 * and IsNullOrEmpty also accepts null.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users {
	public class UserProfile : CustomTable {

		public UserProfile() {

		}

		public UserProfile(CustomTable value)
			: base(value) {
		}

		public static bool IsNullOrEmpty(UserProfile profile) {
			return profile == null || CustomTable.IsNullOrEmpty(profile);
		}

        public override void Serialize(Builder builder) {

        }

        public override void Deserialize(Parser parser) {

        }

    }
}
