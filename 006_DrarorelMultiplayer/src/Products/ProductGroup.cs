namespace Drarorel.Multiplayer.Products
{	
	/// <summary>
	/// Product group names. The strings must match the server, and "avatar" and "bundle" also
	/// appear in PayableProductGroup.
	/// </summary>
	public class ProductGroup
	{
		public const string AVATAR = "avatar"; // AVATAR BOUGHT FOR COINS
		public const string COLLECTIBLE = "collectible"; // COLLECTIBLE THAT JUST STAYS IN YOUR COLLECTION
		public const string CUE = "cue"; // CUE
		public const string UNLOCK = "unlock"; // UNLOCKING ANYTHING FROM ACHIEVEMENTS - FREE
		public const string BUNDLE = "bundle"; // BUNDLE CONTAINING SOME KIND OF PURCHASOBLE TOYS
	}
}
