/*
 * Three HTTP verbs; GET is zero and the default value.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
