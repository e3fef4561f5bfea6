namespace Drarorel.Multiplayer.Products
{	
	/// <summary>
	/// Group names for payable products. The strings must match the names the server uses.
	/// </summary>
	public class PayableProductGroup
	{
		public const string CASH = "cash"; // REAL MONEY IN USD
		public const string COINS = "coins"; // NORMAL IN GAME CURRENCY
		public const string BUNDLE = "bundle"; // BUNDLE CONTAINING SOME KIND OF PURCHASOBLE TOYS
		public const string AVATAR = "avatar"; // AVATAR BOUGHT FOR COINS
	}
}
