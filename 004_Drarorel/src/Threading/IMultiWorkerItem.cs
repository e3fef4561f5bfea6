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
    /// Flags: Synchronized | AsyncProcessing = 0x03.
    /// </summary>
    [Flags]
    public enum JobFlags : byte {
        Undefined               = 0x00,
        Synchronized            = 0x01, //Execute in main thread
        AsyncProcessing         = 0x02
    }
}
