/*
 * Handles ApplicationModifiedServerEvent with a handler that takes no action, so receiving the
 * event changes no model, FSM or view state.
 */
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Client;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.Application
{
	class ApplicationModifiedEventProcessor : Assets.Scripts.Pool.Controller.ServerEventProcessors.SingleEventProcessor<ApplicationModifiedServerEvent>
	{
		public ApplicationModifiedEventProcessor() { }

		public override void ProcessEvent(ApplicationModifiedServerEvent e)
		{
		}
	}
}
