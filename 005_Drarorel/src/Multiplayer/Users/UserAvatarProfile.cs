/*
 * Describes a user's avatar as three strings: a preset name, a custom value and its source.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users {
    [Serializable]
	public class UserAvatarProfile : Serializable {

        #region init

        public UserAvatarProfile()
        {

        }

        /// <summary>
        /// Copies the three strings from another profile; ap must not be null.
        /// </summary>
        public UserAvatarProfile(UserAvatarProfile ap) {
            this.preset = ap.preset;
            this.custom = ap.custom;
            this.customSource = ap.customSource;
        }

        #endregion

        #region properties

        public string Preset {
			get { return preset; }
			set { preset = value; }
		}
		public string Custom {
			get { return custom; }
			set { custom = value; }
		}
		public string CustomSource {
			get { return customSource; }
			set { customSource = value; }
		}

        #endregion

        #region interface

        public override void Serialize(Builder builder) {
			builder.Write("preset", preset);
			builder.Write("custom", custom);
			builder.Write("customSource", customSource);
		}

		public override void Deserialize(Parser parser) {
			// For JSON the properties are read one at a time until ReadProperty returns null, so
			// they may come in any order, and any key other than the three known ones goes to
			// ReadUnknown.
			if (parser.Format == ContentFormat.JSON) {
				string propName;
				while ((propName = parser.ReadProperty()) != null) {
					switch (propName) {
						case "preset":
							preset = parser.ReadString(propName, false);
							break;
						case "custom":
							custom = parser.ReadString(propName, false);
							break;
						case "customSource":
							customSource = parser.ReadString(propName, false);
							break;
						default:
							parser.ReadUnknown(propName);
							break;
					}
				}
			}
			else {
				// Other formats are read in the fixed order Serialize writes them, so that order
				// must not change.
				preset = parser.ReadString("preset", false);
				custom = parser.ReadString("custom", false);
				customSource = parser.ReadString("customSource", false);
			}
		}

        #endregion

        #region private

        private string preset;
		private string custom;
		private string customSource;

		#endregion

	}
}
