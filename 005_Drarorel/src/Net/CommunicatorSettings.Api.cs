/*
 * Concrete communicator settings. Create builds an instance with the base defaults, then updates
 * it from the configuration descriptor using HTTP as the connection type.
 */
using Drarorel.Framework.Net;
using Drarorel.Principal;

namespace Drarorel.Net
{
	public class CommunicatorSettings : CommunicatorSettingsBase
	{
		protected CommunicatorSettings() : base() {}


		protected CommunicatorSettings(string defaultServerUrl, ContentFormat contentFormat, int protocolVersion) : base(defaultServerUrl, contentFormat, protocolVersion) {}


		public static ICommunicatorSettings Create() {
			CommunicatorSettings settings = new CommunicatorSettings();
			settings.Update(CommunicatorSettingsBase.GetDescriptorFromConfig(), true, false, ConnectionType.Http);
			return settings;
		}
	}
}
