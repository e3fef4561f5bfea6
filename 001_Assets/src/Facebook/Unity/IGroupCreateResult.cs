/*
 * Group creation result that adds a group ID to IResult.
 */
namespace Facebook.Unity
{
    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }
}
