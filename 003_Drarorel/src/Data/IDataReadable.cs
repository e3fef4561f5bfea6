/*
 * Types that fill themselves in from an IDataReader through Read.
 */
namespace Drarorel.Data
{
    public interface IDataReadable
    {
        void Read(IDataReader reader);
    }
}
