using System;

namespace Drarorel.Threading {

    /// <summary>
    /// Stopped is read and written while the item runs, as a stop signal for ThreadHandler.
    /// </summary>
    public interface IMultiWorkerItem {
        void ThreadHandler();
        Boolean Stopped { get; set; }
    }

    /// <summary>
    /// Flags: Synchronized | AsyncProcessing = 0x03. Empty is the same as Undefined.
    /// </summary>
    [Flags]
    public enum JobFlags : byte {
        Undefined               = 0x00,
        Synchronized            = 0x01, //Execute in main thread
        AsyncProcessing         = 0x02,
        AutoReset               = 0x04, //Runs again after each interval
        Loop                    = 0x08,
        ParentOwned             = 0x10,
        Empty                   = Undefined
    }
}
