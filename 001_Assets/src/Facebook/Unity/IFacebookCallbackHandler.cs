namespace Facebook.Unity
{
    /// <summary>
    /// Shared base of the platform callback handlers; the mobile handler adds its completions on
    /// top.
    /// </summary>
    internal interface IFacebookCallbackHandler
    {
    }
}
