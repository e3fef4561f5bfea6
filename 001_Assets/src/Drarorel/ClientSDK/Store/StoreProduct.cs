/*
 * Immutable description of one product as the store reports it, with its prices in text and float
 * form and the server-side payable product it matches. Values are set only through the
 * constructor, and ToString lists them all for logging.
 */
using Drarorel.Multiplayer.Payments;
using Drarorel.Serialization;

namespace Drarorel.ClientSDK.Store
{
	public class StoreProduct
	{
		public StoreProduct(string productId, string title, string price, string description, string currencyCode,
			string currencySymbol, string formattedPrice, string countryCode, float priceInFloat, PayableProduct payableProduct)
		{
			this.ProductId = productId;
			this.Title = title;
			this.Price = price;
			this.Description = description;
			this.CurrencyCode = currencyCode;
			this.CurrencySymbol = currencySymbol;
			this.FormattedPrice = formattedPrice;
			this.CountryCode = countryCode;
			this.PriceInFloat = priceInFloat;
			this.PayableProduct = payableProduct;
		}

		public string ProductId { get; private set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		/// <summary>
		/// The server's payable record paired with this store product; it can be null when none
		/// matched.
		/// </summary>
		public PayableProduct PayableProduct { get; private set; }

		public float PriceInFloat { get; private set; }

		public string CurrencySymbol { get; private set; }

		public string FormattedPrice { get; private set; }

		public string Price { get; private set; }

		public string CurrencyCode { get; private set; }

		public string CountryCode { get; private set; }

		public override string ToString()
		{
			return string.Format("[StoreProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, currencyCode: {4}, priceInFloat: {5}, currencySymbol: {6}, formattedPrice: {7}, countryCode: {8} ]",
				ProductId, Title, Price, Description, CurrencyCode, PriceInFloat, CurrencySymbol, FormattedPrice, CountryCode);
		}
	}
}
