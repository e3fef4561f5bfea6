/*
 * Pairs a float amount with a real-currency type and serializes both, reading the amount under an
 * older key when the stream predates V040000.
 */
namespace Drarorel.Multiplayer
{
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    public class RealMoney : Serializable, IComparable<RealMoney>
    {
        /// <summary>
        /// Value
        /// </summary>
        private float amount;

        /// <summary>
        /// Currency
        /// </summary>
        private RealCurrencyType currency;

        /// <summary>
        /// Leaves the amount at 0 and the currency at its enum default until they are set or
        /// deserialized.
        /// </summary>
        public RealMoney()
        {
        }

        /// <summary>
        /// Neither argument is checked, so zero or negative amounts are kept as given.
        /// </summary>
        public RealMoney(float amount, RealCurrencyType currency)
        {
            this.amount = amount;
            this.currency = currency;
        }

        /// <summary>
        /// Получает число реальной валюты
        /// </summary>
        public float Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }

        /// <summary>
        /// Тип реальной валюты
        /// </summary>
        public RealCurrencyType Currency
        {
            get
            {
                return currency;
            }
            set
            {
                currency = value;
            }
        }

        #region Implementation of IComparable<in RealMoney>

        public int CompareTo(RealMoney other)
        {
            if(amount.Equals(other.amount) && currency == other.currency)
            {
                return 0;
            }
            return 1;
        }

        #endregion

        #region Implementation of IBinary

        public override void Serialize(Builder builder)
        {
            builder.Write("amount", this.amount);
            // The cast to Enum makes C# pick the builder's Write overload that takes an Enum.
            builder.Write("currency", (Enum)this.currency);
        }

        public override void Deserialize(Parser parser)
        {
            // Writes always use "amount", but streams older than V040000 stored the same number
            // under "value"; the currency key is "currency" in both cases.
            if(parser.Version >= VersionInfo.V040000)
            {
                this.amount = parser.ReadSingle("amount");
                this.currency = (RealCurrencyType)parser.ReadEnum(typeof(RealCurrencyType), "currency");
            }
            else
            {
                // For example, a pre-V040000 record with "value" 4.99 loads as an amount of 4.99.
                this.amount = parser.ReadSingle("value");
                this.currency = (RealCurrencyType)parser.ReadEnum(typeof(RealCurrencyType), "currency");
            }
        }

        #endregion
    }
}
