/*
 * Login result that exposes an AccessToken on top of IResult.
 */
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
