using Drarorel.Collections;
using Drarorel.Multiplayer.Products.Results;
using Drarorel.Multiplayer.Products.Services;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Services
{
    /// <summary>
    /// self-service, manages IAP and user-owned gaming objects.
    /// </summary>
    public class ProductService : ServiceBase, IProductService
    {
        /// <summary>
        /// Constructor ProductService.
        /// </summary>
        public ProductService()
        {
        }

        /// <summary>
        /// <para>List of almost possible virtual deals, including sellable and purchasable gaming objects with IAP link. </para>
        /// <para>The following deals - purchase and sale of a game object for the game currency ('Buy' and 'Sell'), recharge ('Recharge') have been made available for the user. The deals can require a request of additional parameters.</para>
        /// </summary>
        /// <param name="productID">Game-object ID</param>
        /// <param name="deal">Type of deal</param>
        /// <param name="props">Properties of deal </param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public ProductBuy<TProduct> Buy<TProduct>(short productID, string deal, CustomTable props, CompletionHandler<ProductBuy<TProduct>> completionHandler = null)
            where TProduct : UserProduct, new()
        {
            // The product ID here is a short, while Recharge and Sell take a long ID, so the two
            // kinds of ID are not interchangeable.
            return Invoke<ProductBuy<TProduct>>("Product.Buy", completionHandler, productID, deal, props);
        }

        /// <summary>
        /// <para>Owned game-object charging deal with the IAP. </para>
        /// <para>All deals include game-object ID and may require query of additional parameters.</para>
        /// </summary>
        /// <param name="id">Game-object ID</param>
        /// <param name="deal">Type of deal</param>
        /// <param name="props">Properties of deal </param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Recharge(long id, string deal, CustomTable props, CompletionHandler<NullObject> completionHandler = null)
        {
            // Recharge and Sell send the same three arguments in the same order and differ only in
            // the method name.
            Invoke<NullObject>("Product.Recharge", completionHandler, id, deal, props);
        }

        /// <summary>
        /// <para>Game object selling deal.</para>
        /// </summary>
        /// <param name="id">Game-object ID</param>
        /// <param name="deal">Type of deal</param>
        /// <param name="props">Properties of deal </param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Sell(long id, string deal, CustomTable props, CompletionHandler<NullObject> completionHandler = null)
        {
            // Nothing comes back on success; completion is reported only through the handler, if
            // one is given.
            Invoke<NullObject>("Product.Sell", completionHandler, id, deal, props);
        }

        /// <summary>
        /// Sends a batch of changes to owned products in one call.
        /// </summary>
        /// <param name="changes">Product changes</param>
        /// <param name="props">Properties</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void SetChanges<T>(Collection<T> changes, CustomTable props, CompletionHandler<NullObject> completionHandler = null)
            where T : UserProductChange, new()
        {
            Invoke<NullObject>("Product.SetChanges", completionHandler, changes, props);
        }

        /// <summary>
        /// Get a list of owned products
        /// </summary>
        /// <param name="props">Properties</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public Collection<TProduct> GetProducts<TProduct>(CustomTable props, CompletionHandler<Collection<TProduct>> completionHandler = null)
            where TProduct : UserProduct, new()
        {
            // Props is passed through as it is; the filtering it carries is applied by the server.
            return Invoke<Collection<TProduct>>("Product.GetProducts", completionHandler, props);
        }
    }
}
