/*
 * Holds the data of one completed store purchase as public fields. StoreManager dedupes and
 * removes transactions by transactionIdentifier, sends the receipt and order fields to the server,
 * and uses providerStoreType to find the provider that consumes them.
 */
using System;

namespace Drarorel.ClientSDK.Store
{
	/// <summary>
	/// Mutable record of one store purchase that the confirmation queue carries through server
	/// verification and consumption.
	/// </summary>
	public class StoreTransaction
	{
		/// <summary>
		/// Routes the transaction back to its registered provider during confirmation; a type that
		/// was never registered stops confirmation for this entry.
		/// </summary>
		public Type providerStoreType;

		public string signature;

		#region Purchases

		/// <summary>
		/// Gets the product identifier.
		/// 

		/// </summary>
		/// <value>The product identifier.</value>
		public string productIdentifier;

		/// <summary>
		/// Gets the transaction identifier.
		/// 

		/// </summary>
		/// <value>The transaction identifier.</value>
		public string transactionIdentifier;

		/// <summary>
		/// Gets the transaction receipt.
		/// 

		/// </summary>
		/// <value>The transaction receipt.</value>
		public string base64EncodedTransactionReceipt;

		/// <summary>
		/// Gets the original string of the signed JSON data received from the Google Play.
		/// This string contains the same data as found in the purchaseData parameter.
		/// 

		/// </summary>
		public string originalJson;

		/// <summary>
		/// Passed to the server unchanged under "purchaseState".
		/// </summary>
		public int purchaseState;

		public string packageName;

		public int quantity;

		public string developerPayload;

		public string currencyCode;

		/// <summary>
		/// Multiplied by 1000000 to give the amount logged for analytics.
		/// </summary>
		public float priceInFloat;

		/// <summary>
		/// Passed to the server payment call together with the product identifier.
		/// </summary>
		public string channel;

		#endregion

		/// <summary>
		/// Hidden so that code outside the class must supply every field through the public
		/// constructor.
		/// </summary>
		private StoreTransaction()
		{

		}

		public StoreTransaction(Type providerStoreType, string signature, string productIdentifier, string transactionIdentifier, string base64EncodedTransactionReceipt, string originalJson, int purchaseState, string packageName, int quantity, string developerPayload, string currencyCode, float priceInFloat, string channel)
		{
			this.providerStoreType = providerStoreType;

			this.signature = signature;
			this.productIdentifier = productIdentifier;
			this.transactionIdentifier = transactionIdentifier;
			this.base64EncodedTransactionReceipt = base64EncodedTransactionReceipt;
			this.originalJson = originalJson;
			this.purchaseState = purchaseState;
			this.packageName = packageName;
			this.quantity = quantity;
			this.developerPayload = developerPayload;
			this.currencyCode = currencyCode;
			this.priceInFloat = priceInFloat;
			this.channel = channel;
		}
	}
}
