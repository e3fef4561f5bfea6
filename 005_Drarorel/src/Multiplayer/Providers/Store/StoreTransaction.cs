using System;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Runtime;

namespace Drarorel.Multiplayer.Providers.Store
{
	/// <summary>
	/// One store purchase. The receipt data from the channel is read-only. Validation, delivery,
	/// consume and rollback state is set afterward by whoever handles the purchase.
	/// </summary>
	public class StoreTransaction
	{
		private readonly Type providerStoreType;
		private readonly string productIdentifier;
		private readonly string signature;
		private readonly string transactionIdentifier;
		private readonly string base64EncodedTransactionReceipt;
		private readonly string originalJson;
		private readonly int purchaseState;
		private readonly string packageName;
		private readonly int quantity;
		private readonly string developerPayload;
		private string channel;
		private string currencyCode;
		private float priceInFloat;
		private bool forceRollback;
		private bool consume;
		private long transId;
		private bool isValid;
		private bool isDelivered;
		public RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> purchaseProductCompletionHandler;

		/// <summary>
		/// Blocks creation without the receipt data.
		/// </summary>
		private StoreTransaction()
		{
		}

		public StoreTransaction(	Type providerStoreType, 
									string signature, 
									string productIdentifier, 
									string transactionIdentifier, 
									string base64EncodedTransactionReceipt, 
									string originalJson, 
									int purchaseState, 
									string packageName, 
									int quantity,						
									string developerPayload,
									string currencyCode,
									float priceInFloat,
									string channel,
									RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> purchaseProductCompletionHandler)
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
			CurrencyCode = currencyCode;
			PriceInFloat = priceInFloat;
			Channel = channel;
			// Every new transaction starts with consume, valid, delivered and rollback all false.
			// Handlers must set them explicitly.
			Consume = false;	// default to don´t consume under any circumstance
			IsValid = false;
			IsDelivered = false;
			ForceRollback = false;
			// The completion handler is a public field, so it can be replaced after construction.
			this.purchaseProductCompletionHandler = purchaseProductCompletionHandler;
		}

		/// <summary>
		/// Provider type of the store provider who owns this transaction
		/// </summary>
		public Type ProviderStoreType
		{
			get
			{
				return providerStoreType;
			}
		}

		/// <summary>
		/// Signature string for purchase
		/// </summary>
		/// <value>The signature.</value>
		public string Signature
		{
			get
			{
				return signature;
			}
		}

		/// <summary>
		/// Identifier of the product for this transaction
		/// </summary>
		/// <value>The product identifier.</value>
		public string ProductIdentifier
		{
			get
			{
				return productIdentifier;
			}
		}

		/// <summary>
		/// Identifier of the transaction.
		/// </summary>
		/// <value>The transaction identifier.</value>
		public string TransactionIdentifier
		{
			get
			{
				return transactionIdentifier;
			}
		}

		/// <summary>
		/// Receipt for this transaction from the channel in base 64
		/// </summary>
		/// <value>Transaction receipt in base 64 from channel</value>
		public string Base64EncodedTransactionReceipt
		{
			get
			{
				return base64EncodedTransactionReceipt;
			}
		}

		/// <summary>
		/// Original JSON example of string (for channels where provided)
		/// {"orderId":"12999763169054705758.1371079406387615","packageName":"com.example.app","productId":"exampleSku","purchaseTime":1345678900000,"purchaseState":0,"developerPayload":"bGoa+V7g/yqDXvKRqq+JTFn4uQZbPiQJo4pf9RzJ"}
		/// </summary>
		/// <value>The original json.</value>
		public string OriginalJson
		{
			get
			{
				return originalJson;
			}
		}

		/// <summary>
		/// Purchase State returned by the Channel (for channels where cosily)
		/// Google channel: purchaseState "0" if purchased and "1" if refunded IsValid will return false if payload is refunded 
		/// (http://developer.android.com/guide/market/billing/billing_integrate.html).
		/// </summary>
		/// <value>The state of the purchase.</value>
		public int PurchaseState
		{
			get
			{
				return purchaseState;
			}
		}

		/// <summary>
		/// Package name in the transaction opriginated in (only for channels in which this is supportable - GooglePlay, BazaarIR)
		/// </summary>
		/// <value>The name of the package.</value>
		public string PackageName
		{
			get
			{
				return packageName;
			}
		}

		/// <summary>
		/// Quantity purchased for this transaction (not supported for all channels)
		/// </summary>
		/// <value>The quantity.</value>
		public int Quantity
		{
			get
			{
				return quantity;
			}
		}

		/// <summary>
		/// A developer-specified string that contains supplemental information about an order.
		///
		///for in-app products you can specify a value to be included in the developerPayload field of each receipt that you receive from a call to getPurchases(). The purchase details for an in-app product are represented in a receipt that contains the following string value: developerPayload: "bGoa+V7g/yqDXvKRqq+JTFn4uQZbPiQJo4pf9RzJ". You specify the value for this field when you call makePurchase(). The Google Play Billing Service returns the value when it responds. When you create an in-app product using the Developer Console or by uploading an in-app product list, you cannot specify a value for the developerPayload field.
		/// 
		///for subscriptions this field is populated with an obfuscated version of the developer/user ID if this information is provided by in makePurchase().
		/// </summary>
		/// <value>The developer payload.</value>
		public string DeveloperPayload
		{
			get
			{
				return developerPayload;
			}
		}

		/// <summary>
		/// Gets or sets the particular currency code that was used for this transaction.
		/// </summary>
		/// <value>The currency code.</value>
		public string CurrencyCode
		{
			get
			{
				return currencyCode;
			}
			set
			{
				currencyCode = value;
			}
		}

		/// <summary>
		/// The price amount for this transaction in float types.
		/// </summary>
		/// <value>The price in float.</value>
		public float PriceInFloat
		{
			get
			{
				return priceInFloat;
			}
			set
			{
				priceInFloat = value;
			}
		}

		/// <summary>
		/// Gets or sets the channel used in this transaction.
		/// </summary>
		/// <value>The channel.</value>
		public string Channel
		{
			get
			{
				return channel;
			}
			set
			{
				channel = value;
			}
		}

		/// <summary>
		/// Determines whether a prueviously purchase transaction is valid (not refunded) when restored
		/// </summary>
		public bool IsValid
		{
			get
			{
				return isValid;
			}
			set
			{
				isValid = value;
			}
		}

		/// <summary>
		/// Whether to consume this transaction once delivered in the app. For most things this should be true, but some transactions like non consumables or subscriptions will not use this
		/// </summary>
		public bool Consume
		{
			get
			{
				return consume;
			}
			set
			{
				consume = value;
			}
		}
			
		/// <summary>
		/// Determines whether the transaction has been delivered successfully to the server (this is mainly used when restoring old transactions - they are checked with website backend before handling to the developer)
		/// </summary>
		/// <value><c>true</c> if this instance is delivered; otherwise, <c>false</c>.</value>
		public bool IsDelivered
		{
			get
			{
				return isDelivered;
			}
			set
			{
				isDelivered = value;
			}
		}


		/// <summary>
		/// Override to try to force rolling back the successfull purchase with the specific provider
		/// </summary>
		/// <value><c>true</c> if force rollback; otherwise, <c>false</c>.</value>
		public bool ForceRollback
		{
			get
			{
				return forceRollback;
			}
			set
			{
				forceRollback = value;
			}
		}


		/// <summary>
		/// The server transaction identifier of the purchase.
		/// </summary>
		public long TransID
		{
			get {
				return transId;
			}
			set {
				transId = value;
			}
		}
	}
}
