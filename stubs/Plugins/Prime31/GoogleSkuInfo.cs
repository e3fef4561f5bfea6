// Stands in for Prime31's Google Play in-app billing plugin (GoogleSkuInfo): one product as the
// store lists it.

public class GoogleSkuInfo
{
    public string productId;
    public string title;
    public string price;
    public string description;
    public string priceCurrencyCode;
    /// <summary>Price in millionths of the currency unit (4990000 is 4.99).</summary>
    public long priceAmountMicros;

    public override string ToString()
    {
        return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}, currency: {3}", productId, title, price, priceCurrencyCode);
    }
}
