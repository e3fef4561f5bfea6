namespace Drarorel.ClientSDK.Store
{
    /// <summary>
    ///     NOTE: temporary needed until Unity 5.4
    ///     there is a bug with Class generation https://fogbugz.unity3d.com/default.asp?812147_uiej0nb83uhf3ir0
    ///     version 5.3.x generes xml when we use "Store" as a module name;
    ///     Docmentations generation bug work with namespace with one or more class
    /// </summary>
    internal class NamespaceDoc
    {
    }
}
