/*
 * Notification provider state: the last opened message and the registration token, both settable
 * strings.
 */
namespace Drarorel.Providers.Models {

    public interface INotificationProvider {
        string LastOpenedMessage { get; set; }
        string RegistrationToken { get; set; }
    }
}
