/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace Drarorel.ClientSDK.Store.Providers
{
    internal class NamespaceDoc
    {
        public NamespaceDoc()
        {
        }
    }
}
