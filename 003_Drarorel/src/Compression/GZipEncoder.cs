/*
 * A sealed DeflateEncoder whose constructor passes true, the gzip flag, to its base.
 */
namespace Drarorel.Compression
{
    internal sealed class GZipEncoder : DeflateEncoder
    {
        public GZipEncoder()
            : base(true)
        {

        }
    }
}
