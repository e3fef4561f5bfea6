/*
 * Extends the payment result type with a CustomTable written to and read from the key data, after
 * the base fields.
 */
using System;
using Drarorel.Collections;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Payments.Results
{
	/// <summary>
	/// Reply of ProductStore.Create: the server's table describing the created payment.
	/// </summary>
	[Serializable]
	public class PaymentCreateResult : Result<PaymentCreateResult, PaymentErrorType>
	{
		private CustomTable data;

		public PaymentCreateResult()
		{ }

		/// <summary>
		/// There is no setter and only Deserialize fills the table, so a newly built result has
		/// null Data.
		/// </summary>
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
