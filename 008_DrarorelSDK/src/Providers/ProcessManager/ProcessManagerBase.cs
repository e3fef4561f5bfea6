#region Using Directives

using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Runtime.Models;
using Drarorel.Runtime;

#endregion

namespace Drarorel.SDK.Providers.ProcessManager
{
    /// <summary>
    /// A <see cref="ProcessManagerBase"/> class writes diagnostic information about the client process.
    /// </summary>
    public class ProcessManagerBase : IClientProcessManager
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessManagerBase"/> class.
        /// </summary>
        public ProcessManagerBase() { }
        #endregion
        #region Methods
        /// <summary>
        /// Method used to output our current threading info to the passed in <paramref name="builder"/>.
        /// </summary>
        /// <param name="builder">The <see cref="TextBuilder"/> to which we want to write our information to.</param>
        public void OutputThreading(TextBuilder builder)
        {
        }

        /// <summary>
        /// Method used to output the current state of our Instance Provider to the passed in <paramref name="builder"/>.
        /// </summary>
        /// <param name="builder">The <see cref="TextBuilder"/> to which we want to write our information to.</param>
        public void OutputInstanceProvider(TextBuilder builder)
        {
            // Writes each instance provider state as one "Name: Value" line.
            ReadOnlyCollection<UnknownItem> states = InstanceProvider.GetState();
            foreach (UnknownItem state in states) builder.Append(state.Name).Append(": ").Append(state.Value).AppendLine();
        }

        /// <summary>
        /// Method used to output the current connection information to the passed in <paramref name="builder"/>.
        /// </summary>
        /// <param name="builder">The <see cref="TextBuilder"/> to which we want to write our information to.</param>
        public void OutputConnection(TextBuilder builder)
        {
            // Server details come from the communicator settings and the timeouts from the
            // communication configuration section. Url prints "--" when no current server is set,
            // so the output works before a connection is made.
            builder.Append("Connection: ").Append(ContextContainer.CommunicatorSettings.ConnectionType).AppendLine()
                .Append("ConnectionStatus: ").Append(ContextContainer.CommunicatorSettings.ConnectionStatus).AppendLine()
                .Append("Url: ").Append(ContextContainer.CommunicatorSettings.CurrentServer == null ? "--" : ContextContainer.CommunicatorSettings.CurrentServer.Uri).AppendLine()
                .Append("ContentFormat: ").Append(ContextContainer.CommunicatorSettings.ContentFormat).AppendLine()
                .Append("ProtocolVersion: ").Append(ContextContainer.CommunicatorSettings.ProtocolVersion).AppendLine()
                .Append("RequestTimeout: ").Append(CommunicationSection.Instance.TimeoutRequest).AppendLine()
                .Append("ConnectTimeout: ").Append(CommunicationSection.Instance.TimeoutConnect).AppendLine();
        }

        /// <summary>
        /// Method used to output a client related connection statistics to the passed in <paramref name="builder"/>.
        /// </summary>
        /// <param name="builder">The <see cref="TextBuilder"/> to which we want to write our information to.</param>
        public void OutputConnectionStats(TextBuilder builder)
        {
        }
        #endregion
    }
}
