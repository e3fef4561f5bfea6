/*
 * Minimal serializable user reference: a user ID and a GeoLocationAlpha3 string.
 */
using Drarorel.Serialization;

namespace Drarorel.Principal {
    public interface IUserIdentifier : ISerializable {
        long UserID { get; }
        string GeoLocationAlpha3 { get; }
    }
}
