/*
 * Immutable record of one store product as the store reports it: ID, title, description, price as
 * raw text, formatted text and float, currency code and symbol, country, and the matching
 * PayableProduct. Every value is set once in the constructor behind a private setter, and ToString
 * prints them all for logs.
 */
namespace Drarorel.Multiplayer.Providers.Store
{
	public class StoreProduct
	{
		public StoreProduct(	string productId, string title, string price, string description, string currencyCode, 
								string currencySymbol, string formattedPrice, string countryCode, float priceInFloat, 
								Drarorel.Multiplayer.Payments.PayableProduct payableProduct)
		{
			ProductId = productId;
			Title = title;
			Price = price;
			Description = description;
			CurrencyCode = currencyCode;
			CurrencySymbol = currencySymbol;
			FormattedPrice = formattedPrice;
			CountryCode = countryCode;
			PriceInFloat = priceInFloat;
			PayableProduct = payableProduct;
		}

		public string ProductId
		{
			get;
			private set;
		}

		public string Title
		{
			get;
			private set;
		}

		public string Description
		{
			get;
			private set;
		}

		public Multiplayer.Payments.PayableProduct PayableProduct
		{
			get;
			private set;
		}
		public float PriceInFloat
		{
			get;
			private set;
		}

		public string CurrencySymbol
		{
			get;
			private set;
		}

		public string FormattedPrice
		{
			get;
			private set;
		}

		public string Price
		{
			get;
			private set;
		}

		public string CurrencyCode
		{
			get;
			private set;
		}

		public string CountryCode
		{
			get;
			private set;
		}

		public override string ToString()
		{
			// A product with no matching PayableProduct prints "Not found" in that slot instead of
			// failing on null.
			string payableProduct = PayableProduct != null ? PayableProduct.ToString() : "Not found" ;
			// Placeholders follow the argument order, which differs from the constructor order:
			// for example priceInFloat is {5}, between currencyCode and currencySymbol.
			return string.Format("[StoreProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, currencyCode: {4}, priceInFloat: {5}, currencySymbol: {6}, formattedPrice: {7}, countryCode: {8}, payableProduct: {9} ]", ProductId, Title, Price, Description, CurrencyCode, PriceInFloat, CurrencySymbol, FormattedPrice, CountryCode, payableProduct);
		}
	}
}
