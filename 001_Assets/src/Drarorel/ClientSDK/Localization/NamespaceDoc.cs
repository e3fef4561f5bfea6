/*
 * Empty class in the localization namespace; it declares no members.
 */
namespace Drarorel.ClientSDK.Localization
{
	class NamespaceDoc
	{
	}
}
