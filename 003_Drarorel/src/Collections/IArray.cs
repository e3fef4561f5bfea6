/*
 * Collections that report a count, and tables that can also convert to a CustomList.
 */
namespace Drarorel.Collections
{
    public interface IArray
    {
        int Count { get; }
    }

    public interface ITable : IArray
    {
        CustomList ToCustomList();
    }
}
