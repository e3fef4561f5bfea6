/*
 * A sealed DeflateDecoder whose constructor passes false to its base constructor.
 */
namespace Drarorel.Compression
{
    internal sealed class ZLibDecoder : DeflateDecoder
    {
        public ZLibDecoder()
            : base(false)
        {

        }
    }
}
