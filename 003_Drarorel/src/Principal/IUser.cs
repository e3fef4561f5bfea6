/*
 * Serializable user identity with ID, Nick, Domain and GeoLocationAlpha3; GetTrace builds a
 * CustomList for a version, and FillTrace takes one.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Principal
{
    public interface IUser : ISerializable
    {
        long UserID { get; }
        string Nick { get; }
        string Domain { get; }
        string GeoLocationAlpha3 { get; }

        CustomList GetTrace(int version);
        void FillTrace(CustomList user);
    }
}
