/*
 * Product service for the user's products: buy one by its short product ID, recharge or sell one
 * by its long ID, push a batch of product changes, and list products. The generic calls let the
 * caller pick the UserProduct or UserProductChange subclass to build, which needs a parameterless
 * constructor; every completion handler defaults to null.
 */
namespace Drarorel.Multiplayer.Products.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Products.Results;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Runtime.Services;
	
	public interface IProductService : IService	{
		ProductBuy<TProduct> Buy<TProduct>(short productID, string deal, CustomTable props, CompletionHandler<ProductBuy<TProduct>> completionHandler = null) where TProduct : UserProduct, new();
		void Recharge (long id, string deal, CustomTable props, CompletionHandler<NullObject> completionHandler = null);
		void Sell (long id, string deal, CustomTable props, CompletionHandler<NullObject> completionHandler = null);
		void SetChanges<T>(Collection<T> changes, CustomTable props, CompletionHandler<NullObject> completionHandler = null) where T : UserProductChange, new();
		Collection<TProduct> GetProducts<TProduct>(CustomTable props, CompletionHandler<Collection<TProduct>> completionHandler = null) where TProduct : UserProduct, new();
	}
}
