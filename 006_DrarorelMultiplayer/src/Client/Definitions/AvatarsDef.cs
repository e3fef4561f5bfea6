/*
 * Keeps avatar definitions in the inherited ID table behind a single instance created on first
 * access. GetCategoryByProfile scans for the first avatar whose ProfileEquals accepts the given
 * profile and returns its category, or Unknown when none match. GetRandomAvatar filters all
 * avatars with a caller predicate and picks one of the matches, returning null when nothing
 * matches.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Users;
using Drarorel.Utilities;
using System;
using Drarorel.Multiplayer.Client.Definitions;

namespace Drarorel.Multiplayer.Client.Definitions
{
	public class AvatarsDef : DefBase<Avatar>
	{
		private static AvatarsDef instance;
		public static AvatarsDef Instance
		{
			get { return instance ?? (instance = new AvatarsDef()); }
		}

		public AvatarCategory GetCategoryByProfile(PoolAvatar avatarProfile)
		{
			var category = AvatarCategory.Unknown;
            Avatar item = null;

            foreach (var avatar in items)
            {
                if (avatar.Value.ProfileEquals(avatarProfile))
                {
                    item = avatar.Value;
                    break;
                }
            }

            if (item != null)
            {
                category = item.Category;
            }
			return category;
		}

		public Avatar GetRandomAvatar(Func<Avatar, bool> condition)
		{
            var matchingAvatars = items.Values.FindAll(avatar => condition(avatar));
            if (matchingAvatars.Count == 0) return null;
            return matchingAvatars[RandomUtil.NextInt32(0, matchingAvatars.Count - 1)];
		}
	}
}
