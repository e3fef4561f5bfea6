/*
 * Copies the star count from a stars-changed server event onto the owner model.
 */
using System;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Net;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Content;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    internal class StarsChangeEventProcessor : SingleEventProcessor<StarsChangeServerEvent>
    {
        /// <summary>
        /// If no condition is passed, postponeCondition is set to null, and what null means is left
        /// to the base class.
        /// </summary>
        public StarsChangeEventProcessor(Func<AbstractControllerEvent, bool> postponeCondition = null)
        {
            this.postponeCondition = postponeCondition;
        }

        public override void ProcessEvent(StarsChangeServerEvent e)
        {
            Pool.Model.Owner.Stars = e.Data.Stars;
        }
    }
}
