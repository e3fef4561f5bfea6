/*
 * Carries a payment's PaymentStatus as event data, written under status and read back through
 * ReadEnum with the enum's type.
 */
namespace Drarorel.Multiplayer.Payments.Events
{
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// Data of the payment event (event type 26): the new state of a payment.
    /// </summary>
    [Serializable]
    public sealed class PaymentEventData : Serializable, IEventData
    {
        private PaymentStatus status;

        public PaymentEventData()
        {
        }

        public PaymentStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("status", this.status);
        }

        public override void Deserialize(Parser parser)
        {
            // ReadEnum takes the enum's type at run time, so its result is cast back to
            // PaymentStatus.
            this.status = (PaymentStatus)parser.ReadEnum(typeof(PaymentStatus), "status");
        }
    }
}
