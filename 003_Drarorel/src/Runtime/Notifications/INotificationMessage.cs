/*
 * Text parts of a notification: ticker, header and body.
 */
namespace Drarorel.Runtime.Notifications
{
    public interface INotificationMessage
    {
        string Ticker { get; }
        string Header { get; }
        string Body { get; }
    }
}
