/*
 * Three action types; SEND is zero and the default.
 */
namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }
}
