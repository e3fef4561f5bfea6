/*
 * Handles GameModifiedServerEvent with an empty ProcessEvent, so the event is accepted without
 * touching the model, any FSM or the view.
 */
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Client;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.Application
{
	class GameModifiedEventProcessor : Assets.Scripts.Pool.Controller.ServerEventProcessors.SingleEventProcessor<GameModifiedServerEvent>
	{
		public GameModifiedEventProcessor() { }

		public override void ProcessEvent(GameModifiedServerEvent data)
		{
		}
	}
}
