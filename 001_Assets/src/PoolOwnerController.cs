/*
 * Keeps an unseen-cue counter in the owner's profile under the "UnseenCues" key. Reading returns 0
 * when there is no profile. Each write creates the profile if it is missing, stores the new count,
 * and then calls SetProfile.
 */
using UnityEngine;
using Drarorel.Framework;
using Drarorel.Collections;
using Assets.Scripts.Pool;

public class PoolOwnerController {
	public int UnseenCuesCount()
	{
		if (Pool.Model.Owner.Profile != null)
			return Pool.Model.Owner.Profile.GetInt32("UnseenCues", 0);
		return 0;
	}
	
	public void MarkAllCuesSeen()
	{	
		if (Pool.Model.Owner.Profile == null)
			Pool.Model.Owner.Profile = new Drarorel.Multiplayer.Users.UserProfile();
		Pool.Model.Owner.Profile.Add("UnseenCues",0);
		Pool.Model.Owner.SetProfile();
	}

	public void AddUnseenCue()
	{
		if (Pool.Model.Owner.Profile == null)
			Pool.Model.Owner.Profile = new Drarorel.Multiplayer.Users.UserProfile();
		// Reads the current count before writing, so 3 becomes 4.
		Pool.Model.Owner.Profile.Add("UnseenCues",UnseenCuesCount()+1);
		Pool.Model.Owner.SetProfile();

	}

}
