using Drarorel.Collections;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Payments.Results;
using Drarorel.Multiplayer.Payments.Services;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Services
{
    /// <summary>
    /// <para>Service for IAP.</para>
    /// <para>When the user has connected to the game - he gets all game data for IAP including lists of items, purchased currencies, filters and the amounts for currency.
    /// The service includes only list of available payment products.</para>
    /// <para>Advantage of service - is applicability of filters, lists and amounts for currency, which is stored on the server, defined by the interactor target object.</para>
    /// <para>The service is realized through payment-requests IAB through standard payment systems and their channel adapters (Google Play, Apple Store).</para>
    /// </summary>
    public class ProductStoreService : ServiceBase, IProductStoreService
    {
        /// <summary>
        /// Constructor ProductStoreService.
        /// </summary>
        public ProductStoreService()
        {
        }

        /// <summary>
        /// Get a list of payable products for the user
        /// </summary>
        /// <param name="productGroups">Filtering by gardens of products</param>
        /// <param name="props">Filtering properties(language, device, country etc)</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public Collection<PayableProduct> GetProducts(string[] productGroups, CustomTable props, CompletionHandler<Collection<PayableProduct>> completionHandler = null)
        {
            // Both filters are forwarded as they are, with product groups first and props second.
            return Invoke<Collection<PayableProduct>>("ProductStore.GetProducts", completionHandler, productGroups, props);
        }

        /// <summary>
        /// <para>Create a new payment object for a future payment.</para>
        /// <para>The result is to receive all the available payment methods for the current payment instance.</para>
        /// </summary>
        /// <param name="channelID">Payment channel ID (server-client communication channel, through which the payment goes)</param>
        /// <param name="currency">Payment currency</param>
        /// <param name="productID">Product ID</param>
        /// <param name="deal">Type of deal, paid channels - it's a specific field in the settings (in channel options) that is used in the adapter</param>
        /// <param name="props">Request properties, for example: promo code, store currency (dollar, euro, neutral SDR), advertising subchannel etc</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public PaymentCreateResult Create(string channelID, string currency, string productID, string deal, CustomTable props, CompletionHandler<PaymentCreateResult> completionHandler = null)
        {
            // Create comes before Perform in a payment. Its five arguments are sent in signature
            // order, so channelID first and props last.
            return Invoke<PaymentCreateResult>("ProductStore.Create", completionHandler, channelID, currency, productID, deal, props);
        }

        /// <summary>
        /// <para>Execute a new payment object for a future payment.</para>
        /// <para>Calls corresponding adapter advocacy service , and implements methods payment, crediting to a product for the purchased currency.</para>
        /// </summary>
        /// <param name="channelID">Payment channel id (server-client communication channel, through which the payment goes)</param>
        /// <param name="code">Unique code</param>
        /// <param name="props">Request properties, for example: promo code, store currency (dollar, euro, neutral SDR), advertising subchannel etc</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public PaymentPerformResult Perform(string channelID, string code, CustomTable props, CompletionHandler<PaymentPerformResult> completionHandler = null)
        {
            // Perform takes the same channelID as Create, together with the code; the order
            // channelID, code, props must be kept.
            return Invoke<PaymentPerformResult>("ProductStore.Perform", completionHandler, channelID, code, props);
        }
    }
}
