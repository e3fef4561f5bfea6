/*
 * Turns a MinigameFailedServerEvent from the server into a MinigameFailedEvent on Pool.Observer,
 * carrying no data from the server event, so view listeners can react to the failure.
 */
using Drarorel.Multiplayer.Client;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune;
using Assets.Scripts.Pool.Events.Minigame;
using Assets.Scripts.Pool.Events.WheelOfFortune;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Minigame
{
    internal class MinigameFailedEventProcessor : SingleEventProcessor<MinigameFailedServerEvent>
    {
        public MinigameFailedEventProcessor()
        {
        }

        public override void ProcessEvent(MinigameFailedServerEvent e)
        {
            Pool.Observer.FireEvent<MinigameFailedEvent>(new MinigameFailedEvent());
        }
    }
}
