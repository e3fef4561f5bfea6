/*
 * Orders game products by price for a given deal. Each product's price is looked up in the shared
 * definitions, and a crystal price counts as its own amount. Any other currency counts a thousand
 * times as much.
 */
using System;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Assets.Scripts.Pool;
using Assets.Scripts.Common.View.Mediators;

namespace Assets.Scripts.Common.View.Mediators
{
	public class ProductsMediator : BaseMediator
	{
		protected int ProductPriceComparator(GameProduct productA, GameProduct productB, string dealId)
		{
			int costA = GetProductPrice(productA, dealId);
			int costB = GetProductPrice(productB, dealId);
			
			return costA.CompareTo(costB);
		}
		
		private int GetProductPrice(GameProduct product, string dealId)
		{
			// The price comes from the definition with the same ID, not from the product object
			// passed in.
			GameProduct gameProduct = Pool.Pool.Defs.GetGameProduct(product.ID);
			GameProductPrice price = gameProduct.GetPrice(dealId);

			if (price == null)
			{
				// A product with no price for this deal compares as 0, so it sorts before every
				// priced product.
				return 0;
			}

			// For example, 5 crystals gives 5, and 5 of another currency gives 5000.
			return price.Value.Currency == CurrencyType.Crystal ? price.Value.Amount : price.Value.Amount * 1000;
		}

	}
}
