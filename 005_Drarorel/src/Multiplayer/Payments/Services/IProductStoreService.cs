/*
 * Payment store service: lists payable products for the given product groups, creates a payment
 * for one product in a channel, currency and deal, and performs a payment by channel and code.
 * Each call returns its result and also takes an optional completion handler.
 */
namespace Drarorel.Multiplayer.Payments.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Payments.Results;
	using Drarorel.Runtime.Services;
	
	public interface IProductStoreService : IService	{
		Collection<PayableProduct> GetProducts (string[] productGroups, CustomTable props, CompletionHandler<Collection<PayableProduct>> completionHandler = null);
		PaymentCreateResult Create (string channelID, string currency, string productID, string deal, CustomTable props, CompletionHandler<PaymentCreateResult> completionHandler = null);
		PaymentPerformResult Perform (string channelID, string code, CustomTable props, CompletionHandler<PaymentPerformResult> completionHandler = null);
	}
}
