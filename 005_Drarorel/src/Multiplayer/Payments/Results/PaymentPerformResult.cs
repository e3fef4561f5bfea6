/*
 * Wraps a payment's outcome as a result whose details live in one serialized table. The typed
 * getters read keys from that table on demand, and the payload round-trips unchanged through the
 * "data" field.
 */
namespace Drarorel.Multiplayer.Payments.Results
{
    using Drarorel.Multiplayer.Payments;
    using Drarorel.Results;
    using Drarorel.Serialization;

    using System;

    [Serializable]
    public class PaymentPerformResult : Result<PaymentPerformResult, PaymentErrorType>
    {
        protected Drarorel.Collections.CustomTable data;

        public PaymentPerformResult()
        {
        }

        /// <summary>
        /// Exposes the raw table, which is null when nothing was deserialized or set. The typed
        /// getters below guard against that; callers of this property must do so too.
        /// </summary>
        public Drarorel.Collections.CustomTable Data
        {
            get
            {
                return this.data;
            }
        }

        public string OrderID
        {
            get
            {
                // A null table is swapped for CustomTable.Empty so every getter returns its
                // fallback instead of throwing: null here, then 0, 0L and 0f, "USD", and false for
                // the three flags.
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetString("orderID", null);
            }
        }

        public short ProductID
        {
            get
            {
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetInt16("productID", 0);
            }
        }

        public long TransID
        {
            get
            {
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetInt64("transID", 0L);
            }
        }

        public float Price
        {
            get
            {
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetSingle("price", 0f);
            }
        }

        public string Currency
        {
            get
            {
                // The fallback is "USD", so a missing currency key reads as US dollars, not as an
                // empty string.
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetString("currency", "USD");
            }
        }

        public bool Consume
        {
            get
            {
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetBoolean("consume", false);
            }
        }

        public bool ForceRollback
        {
            get
            {
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetBoolean("forceRollback", false);
            }
        }

        public bool Delivered
        {
            get
            {
                return (this.data ?? Drarorel.Collections.CustomTable.Empty).GetBoolean("delivered", false);
            }
        }

        #region Overrides of Result<PaymentPerformResult,PaymentErrorType>

        /// <summary>
        /// Base fields are written first and the table last, and Deserialize reads them back in the
        /// same order.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.Write("data", this.data);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            this.data = parser.ReadTable("data", null);
        }

        #endregion
    }
}
