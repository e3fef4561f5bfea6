/*
 * Internal block kinds and match-state bit flags; HasSymbolAndMatch sets both bits, so its value
 * is 3.
 */
namespace Drarorel.Compression.Core
{
    internal enum BlockType
    {
        Uncompressed,
        Static,
        Dynamic
    }

    internal enum MatchState
    {
        HasSymbol = 1 << 0,
        HasMatch = 1 << 1,
        HasSymbolAndMatch = HasSymbol | HasMatch
    }
}
