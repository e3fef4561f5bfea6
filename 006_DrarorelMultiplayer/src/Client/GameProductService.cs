/*
 * Implements IGameProductService by forwarding a "Product."-prefixed remote name, the completion
 * handler and the arguments, in parameter order, to the inherited ServiceBase.Invoke. Buy,
 * GetProducts and CombineCues return Invoke's result, while Recharge, Sell and SetChanges discard
 * it and return void.
 */
using System;




using Drarorel.Runtime.Services;

using Drarorel.Multiplayer.Products.Results;

using Drarorel.Multiplayer.Users;

using Drarorel.Collections;



namespace Drarorel.Multiplayer.Client

{
	public class GameProductService : Drarorel.Runtime.Services.ServiceBase, Drarorel.Multiplayer.Products.IGameProductService

	{

		public GameProductService()

		{

		}



		/// <summary>
		/// TProduct only changes the requested result type: the remote name and the three arguments
		/// are the same for every TProduct.
		/// </summary>
		public ProductBuy<TProduct> Buy<TProduct>(System.Int16 productID, System.String deal, Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Products.Results.ProductBuy<TProduct>> completionHandler = null) where TProduct : Drarorel.Multiplayer.Users.UserProduct, new()

		{

			return base.Invoke<ProductBuy<TProduct>>("Product.Buy", completionHandler, new object[] { productID, deal, props });

		}



		/// <summary>
		/// Takes a 64-bit id, unlike the 16-bit productID that Buy takes, and discards Invoke's
		/// NullObject result.
		/// </summary>
		public void Recharge(System.Int64 id, System.String deal, Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("Product.Recharge", completionHandler, new object[] { id, deal, props });

		}



		public void Sell(System.Int64 id, System.String deal, Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("Product.Sell", completionHandler, new object[] { id, deal, props });

		}



		/// <summary>
		/// Sends a batch of changes to owned products in one call.
		/// </summary>
		public void SetChanges<T>(Drarorel.Collections.Collection<T> changes, Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) where T : Drarorel.Multiplayer.Users.UserProductChange, new()

		{

			// The whole collection goes as a single argument, so one call carries every change,
			// and T, like TProduct in Buy, does not alter the remote name.
			base.Invoke<Drarorel.NullObject>("Product.SetChanges", completionHandler, new object[] { changes, props });

		}



		public Drarorel.Collections.Collection<TProduct> GetProducts<TProduct>(Drarorel.Collections.CustomTable props, CompletionHandler<Drarorel.Collections.Collection<TProduct>> completionHandler = null) where TProduct : UserProduct, new()

		{

			return base.Invoke<Drarorel.Collections.Collection<TProduct>>("Product.GetProducts", completionHandler, new object[] { props });

		}



		public UserProduct CombineCues(System.Int64 sourceCueUPID, System.Int64 destinationCueUPID, CompletionHandler<UserProduct> completionHandler = null) 

		{

			// The source id goes first and the destination second, matching parameter order.
			return base.Invoke<UserProduct>("Product.CombineCues", completionHandler, new object[] { sourceCueUPID, destinationCueUPID });

		}

	}

}
