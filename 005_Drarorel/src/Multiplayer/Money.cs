/*
 * Pairs an integer amount with a CurrencyType, both settable, and serializes them under amount and
 * currency.
 */
namespace Drarorel.Multiplayer
{
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// An amount of the game's own currency (coins or cash); the in-game counterpart of RealMoney.
    /// </summary>
    public class Money : Serializable
    {
        private int amount;

        private CurrencyType currency;

        public Money()
        {
        }

        public Money(int amount, CurrencyType currency)
        {
            this.amount = amount;
            this.currency = currency;
        }

        /// <summary>
        /// No range check: a negative or any other int amount is stored as given.
        /// </summary>
        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public CurrencyType Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("amount", this.amount);
            // The value is passed as an Enum and read back by ReadEnum with the CurrencyType type,
            // so the key and enum type must stay in step.
            builder.Write("currency", (Enum)this.currency);
        }

        public override void Deserialize(Parser parser)
        {
            this.amount = parser.ReadInt32("amount");
            this.currency = (CurrencyType)parser.ReadEnum(typeof(CurrencyType), "currency");
        }
    }
}
