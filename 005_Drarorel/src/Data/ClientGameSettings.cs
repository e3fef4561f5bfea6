namespace Drarorel.Data {
	using Drarorel.Collections;

	public class ClientGameSettings {
		private CustomTable settings;
		private int settingsVersion;

		public ClientGameSettings() {
			settings = new CustomTable();
		}

		public void Set(Unknown settings, int settingsVersion) {
			// Parses the input into the existing table, which is passed by reference.
			CustomTable.TryParse(settings, ref this.settings);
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
