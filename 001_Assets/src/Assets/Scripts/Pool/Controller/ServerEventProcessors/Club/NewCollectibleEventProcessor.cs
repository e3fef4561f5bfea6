/*
 * Looks up the collectible with the event's ID in the definitions and adds it to the owner's
 * inventory model. No postpone condition is set, and whatever the lookup returns goes to
 * AddCollectible unchecked.
 */
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Club
{
    internal class NewCollectibleEventProcessor : SingleEventProcessor<NewCollectibleCtrlEvent>
    {
        public NewCollectibleEventProcessor()
        {
        }

        public override void ProcessEvent(NewCollectibleCtrlEvent e)
        {
            var collectible = Pool.Defs.Collectibles.GetItemById(e.CollectibleId);
            Pool.Model.Inv.AddCollectible(collectible);
        }
    }
}
