/*
 * Base result with error text, a result dictionary, raw text and a cancelled flag; every result
 * interface in these files extends it.
 */
namespace Facebook.Unity
{
    using System.Collections.Generic;

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }
}
