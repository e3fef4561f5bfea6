using System;

namespace Drarorel.SDK.UI {
    /// <summary>
    /// Defines provider to present popup message box.
    /// </summary>
    public interface IMessageBoxProvider {
        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>Close handler delegate</returns>
        Action ShowMessageBox(MessageBoxArgs args);
    }
}
