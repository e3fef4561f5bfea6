/*
 * User model contract: the serializable user with flags and change flags, products, trophies, home
 * location, platforms and profiles. It adds read-only derived values such as cash, coins, friend
 * count, current platform and guest status. Its methods look up trophies and platforms, edit and
 * query the friend list, record which parts changed, copy from a UserBase and set the user's state
 * with a section and custom table.
 */
namespace Drarorel.Multiplayer.Users {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Locations;
	using Drarorel.Principal;
	using Drarorel.Serialization;

	public interface IUserModel : IUser, ISerializable {
		UserFlags Flags { get; set; }
		UserFlags Changes { get; }

		Collection<UserProduct> Products { get; set; }
		Collection<UserTrophy> Trophies { get; set; }
		HomeLocation LocationHome { get; set; }
		string Description { get; set; }
		Collection<UserPlatform> Platforms { get; set; }
		UserProfile Profile { get; set; }
		UserPrivateProfile ProfilePrivate { get; set; }

		long Cash { get; }
		long Coins { get; }
		string HomeLocationAlpha3 { get; }
		UserPlatform CurrentPlatform { get; }
		int FriendsCount { get; }
		
		NetworkType Network { get; set; }
		string NetworkID { get; set; }
		string Name { get; set; }
		string Surname { get; set; }
		GenderType Gender { get; set; }
		string Birthdate { get; set; }
		string Avatar { get; set; }
		string Device { get; set; }
		string Language { get; set; }
		GeoLocation Location { get; set; }
		UserState State { get; set; }
		UserStatus StateStatus { get; }
		string StateEmoticon { get; }
		bool IsGuest { get; }

		/// <summary>
		/// These lookups take an int trophy ID, while ITrophyService.Insert takes a short.
		/// </summary>
		bool Trophies_Contains(int trophyID);
		UserTrophy FindTrophy(int trophyID);
		UserPlatform GetPlatform(PlatformType platform);
		bool InsertFriend(long userID);
		void SetChanges(UserFlags value);
		bool RemoveFriend(long userID);
		bool ContainsFriend(long userID);
		void Copy(UserBase u);
		bool SetState(UserStatus status, string section, CustomTable custom);
	}
}
