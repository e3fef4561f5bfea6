/*
 * Holds a payment response table as a Result keyed by PaymentErrorType, and writes and reads that
 * table through Builder and Parser after the base fields.
 */
using System;
using Drarorel.Collections;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Payments.Results
{
    [Serializable]
    public class PaymentResult : Result<PaymentResult, PaymentErrorType>
    {
        private CustomTable data;

        public PaymentResult()
        { }

        public PaymentResult(CustomTable data)
        {
            // A null table, or one with an "error" key, sets NotValidated, yet the table is still
            // stored below, so Data may hold the error details.
            if (data == null || data.ContainsKey("error")) SetError(PaymentErrorType.NotValidated);
            this.data = data;
        }

        public PaymentResult(string error)
        {
            SetError(PaymentErrorType.NotValidated, error);
        }

        public CustomTable Data
        {
            get { return data; }
        }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.Write("data", data);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            data = parser.ReadTable("data");
        }
    }
}
