/*
 * Text parts of a notification: ticker, header and body, all read-only.
 */
namespace Drarorel.Runtime.Notifications {
    public interface INotificationMessage {
        string Ticker { get; }
        string Header { get; }
        string Body { get; }
    }
}
