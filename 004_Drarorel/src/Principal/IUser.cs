/*
 * User contract with identity fields and a version, GetTrace and FillTrace to move a user to and
 * from a CustomList, and the PlatformType enum.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Principal {
    public interface IUser : ISerializable {
        long UserID { get; }
        string Nick { get; }
        string Domain { get; }
        string GeoLocationAlpha3 { get; }
        int Version { get; }
        CustomList GetTrace(int version);
        void FillTrace(CustomList user);
    }

    public enum PlatformType : byte {
        Unknown,
        Web,
        IOS,
        Android,
        WindowsPhone,
        Computer,
        Editor,
        /// <summary>
        /// iOS is another name for IOS and shares its value, 2, so ToString on that value may give
        /// either name.
        /// </summary>
        iOS = IOS
    }
}
