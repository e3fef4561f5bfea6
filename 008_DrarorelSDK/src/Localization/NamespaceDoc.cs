/*
 * Internal type in the localization namespace with only an empty public constructor.
 */
namespace Drarorel.SDK.Localization
{
    internal class NamespaceDoc
    {
        public NamespaceDoc()
        {
        }
    }
}
