using Drarorel.Collections;

namespace Drarorel.Data.Payment
{
	public class PerformPaymentProperties : CustomTable
	{
		#region Constructors


		/// <summary>Use this overloaded method to set the needed properties for your native SDK payment. Use an empty string for those parameters you don't need.</summary>
		public PerformPaymentProperties(bool isTest, string currency, float paidAmount, object paymentInfo) {
			// The "test" key is added only for test payments, so a missing key means a live
			// payment.
			if (isTest)
				this.Add("test", true);
			this.Add("currency", currency);
			this.Add("paid", paidAmount);
			this.Add("paymentInfo", paymentInfo);
		}
		#endregion
    }
}
