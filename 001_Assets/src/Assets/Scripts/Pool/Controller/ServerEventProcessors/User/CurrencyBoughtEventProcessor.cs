using Pool.Events.User;
using Pool.Events.FreeCoin;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    internal class CurrencyBoughtEventProcessor
    {
        public CurrencyBoughtEventProcessor()
        {
        }
    }
}
