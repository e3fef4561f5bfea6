/*
 * Holds a settings table and its version. Set replaces the table with one parsed from raw input
 * and records the version, and Get returns the current table.
 */
namespace Drarorel.Data {
	using Drarorel.Collections;

	public class ClientGameSettings {
		private CustomTable settings;
		private int settingsVersion;

		public ClientGameSettings() {
			settings = new CustomTable();
		}

		public void Set(Unknown settings, int settingsVersion) {
			// The parsed table replaces the current one.
			CustomTable.TryParse(settings, out this.settings);
			this.settingsVersion = settingsVersion;
		}

		public CustomTable Get() {
			return this.settings;
		}

		public void Save() {
		}

		public void Load() {
		}
	}
}
