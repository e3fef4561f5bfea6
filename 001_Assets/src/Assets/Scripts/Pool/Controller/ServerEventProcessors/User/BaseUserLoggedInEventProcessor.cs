/*
 * On owner login, asks the platform to update the daily challenge and requests the minigame list
 * from the content service. It then fires a logged-in event with the profile data. On success the
 * minigame reply replaces the definitions wholesale; on error it only logs.
 */
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Multiplayer.Content;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    using Events.Platform;
    using Events.Platform.Room;
    using Defs;

    class BaseUserLoggedInEventProcessor: SingleEventProcessor<OwnerLoggedInCtrlEvent>
    {
        public BaseUserLoggedInEventProcessor() : base()
        {
        }

        public override void ProcessEvent(OwnerLoggedInCtrlEvent e)
        {
            Pool.Service.Platform.GameMsgProvider.UpdateDailyChallenge();

			// The service is disposed when this block ends; the reply is delivered through
			// HandleMinigamesObtained.
			using(var service = ServiceProvider.Get<IContentService>())
			{
				service.GetMinigames(HandleMinigamesObtained);
			}

            Pool.Observer.FireEvent(new OwnerLoggedInEvent(e.profilePicUrl, e.profilePic, e.userName, e.CountryAlpha3, e.isFacebook));
        }

		protected virtual void HandleMinigamesObtained(Drarorel.Runtime.Services.CompletionArgs<Drarorel.Collections.Collection<Drarorel.Multiplayer.Content.Minigame>> respond)
		{
			if(!respond.HasError)
			{
				var collection = respond.Result;
				// Reset before adding, so definitions from an earlier login do not linger
				// alongside the new ones.
				Pool.Defs.Minigames.Reset();
				collection.ForEach((Drarorel.Multiplayer.Content.Minigame minigame) => 
				{	
					Pool.Defs.Minigames.AddMinigame(minigame);
				});
			}
			else
				Logger.WriteError("BaseUserLoggedInEventProcessor HandleMinigamesObtained", "GetMinigames returned error: " + respond.Error);
		}
    }
}
