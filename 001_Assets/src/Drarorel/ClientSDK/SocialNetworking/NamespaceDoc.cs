/*
 * Declares an empty internal class in the SocialNetworking namespace; it has no members.
 */
namespace Drarorel.ClientSDK.SocialNetworking
{

    internal class NamespaceDoc
    {

    }
}
