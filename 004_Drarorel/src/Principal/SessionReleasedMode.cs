/*
 * Byte-backed values for ISession.ReleasedMode; Undefined is 0, the value of an unset field.
 */
namespace Drarorel.Principal {
    public enum SessionReleasedMode : byte {
        Undefined,
        Expired,
        Overridden,
        Owner,
        System,
        Normal,
        NewDeviceErrorAppeared,
        NewDeviceSuccess
    }
}
