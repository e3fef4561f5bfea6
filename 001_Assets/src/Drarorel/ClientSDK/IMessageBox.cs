using Drarorel.SDK.UI;

namespace Drarorel.ClientSDK
{
    /// <summary>
    /// Something that can present a message box described by MessageBoxArgs.
    /// </summary>
    public interface IMessageBox
    {
        void ShowMessageBox(MessageBoxArgs args);
    }
}
