/*
 * Declares a processor type with only a parameterless constructor and no event handling.
 */
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Events.FreeCoin;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    internal class CurrencyBoughtEventProcessor
    {
        public CurrencyBoughtEventProcessor()
        {
        }
    }
}
