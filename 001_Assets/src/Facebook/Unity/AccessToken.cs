namespace Facebook.Unity
{
    /// <summary>
    /// The session token that login and token-refresh results carry. Nothing reads its fields, so
    /// it holds none.
    /// </summary>
    public class AccessToken
    {
    }
}
