/*
 * A sealed DeflateDecoder whose constructor passes true, the gzip flag, to its base.
 */
namespace Drarorel.Compression
{
    internal sealed class GZipDecoder : DeflateDecoder
    {
        public GZipDecoder()
            : base(true)
        {

        }
    }
}
