/*
 * Writes text about threading, the instance provider, the connection and its stats into a caller's
 * TextBuilder.
 */
namespace Drarorel.Runtime.Models {

    public interface IClientProcessManager {
        void OutputThreading(TextBuilder builder);
        void OutputInstanceProvider(TextBuilder builder);
        void OutputConnection(TextBuilder builder);
        void OutputConnectionStats(TextBuilder builder);
    }
}
