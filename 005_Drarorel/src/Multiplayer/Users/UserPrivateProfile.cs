/*
 * Holds a user's private account values (cash, coins, two timestamps, email and a list of friend
 * ids) in typed fields on a CustomTable subclass. When the "exclude_native" parameter is set,
 * Serialize writes nothing and Deserialize reads nothing, leaving the fields at their current
 * values.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users {
    public class UserPrivateProfile : CustomTable {

		public UserPrivateProfile() {
		}

		public UserPrivateProfile(CustomTable value) : base(value) {
		}

		public long Cash {
			get { return cash; }
			set { cash = value; }
		}
		public long Coins {
			get { return coins; }
			set { coins = value; }
		}
		public DateTime PaidTime {
			get { return paidTime; }
			set { paidTime = value; }
		}
		public DateTime AdFreeTime {
			get { return adFreeTime; }
            set { adFreeTime = value; }
        }
        public string Email {
			get { return email; }
            set { email = value; }
        }
        public Collection<long> Friends {
			get { return friends; }
            set { friends = value; }
        }

        public override void Serialize(Builder builder) {
            // The parameter defaults to false here, so the typed fields are written unless a
            // caller sets it.
            if (builder.Param_GetValue<bool>("exclude_native", false)) {
                return;
            }

            builder.Write("cash", cash);
			builder.Write("coins", coins);
			builder.Write("paidTime", paidTime);
			builder.Write("adFreeTime", adFreeTime);
			builder.Write("email", email);
            // Friend ids are written as a list of 64-bit values and read back with
            // ReadCollectionInt64.
            builder.WriteCollectionInt64("friends", friends);
        }

        public override void Deserialize(Parser parser) {
            if (parser.Param_GetValue<bool>("exclude_native")) {
                return;
            }

            cash = parser.ReadInt64("cash");
			coins = parser.ReadInt64("coins");
			paidTime = parser.ReadDateTime("paidTime");
			adFreeTime = parser.ReadDateTime("adFreeTime");
			email = parser.ReadString("email", false);
            friends = parser.ReadCollectionInt64("friends", null);
        }

        protected long cash;
		protected long coins;
		protected DateTime paidTime;
		protected DateTime adFreeTime;
		protected string email;
		protected Collection<long> friends;

	}
}
