/// <summary>
/// Skin ids shared by the item generator and the wheel item mediator's skin table.
/// </summary>
class WFItems
{
    public static string CASH1 = "cash1";
    public static string COINS1 = "coins1";
    public static string COINS2 = "coins2";
    public static string COINS3 = "coins3";
    public static string STARS = "freeMinigameStar1";
}
