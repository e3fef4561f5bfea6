/*
 * Holds the static identity of the running application and its ApplicationMain instance, and wraps
 * ApplicationLoader. Load quotes its arguments into the string Open expects and then starts the
 * app. Unload stops it, closes it and forgets the instance.
 */
using Drarorel.Utilities;
using Drarorel.Runtime;
using Drarorel.Diagnostics;

namespace Drarorel
{
	public static class ApplicationManager
	{
		#region Static vars

		private static int		appID;
		private static string	appName;
		private static string	key;
		private static string	configPath;

		private static ApplicationMain main;

		#endregion

		#region Properties

		public static int ID
		{
			get { return appID; }
			internal set { appID = value; }
		}
		public static string Name
		{
			get { return appName; }
			internal set { appName = value; }
		}
		public static string Key
		{
			get { return key; }
			internal set { key = value; }
		}
		internal static string ConfigPath
		{
			get { return configPath; }
			set { configPath = value; }
		}
		public static ApplicationMain Main
		{
			get { return main; }
		}

		#endregion

		#region Load/Unload

		public static void Load( ApplicationMain appInstance, string name = null, int id = 0, string key = null, string[] listeningUris = null )
		{
			main = appInstance;
			// Each value is wrapped in single quotes, which Open's Trim strips. A null name or key
			// becomes "''" and so null, and id 0 becomes 0. No config path is passed, so
			// ConfigPath ends up null.
			ApplicationLoader.Open( "'" + name + "' '" + id + "' '" + key + "'" );
			// URIs are joined with semicolons, and a null or empty array passes null.
			ApplicationLoader.Start( CollectionUtil.IsNullOrEmpty( listeningUris ) ? null : string.Join( ";", listeningUris ) );
		}
		/// <summary>
		/// Loads an application of a concrete type; the same steps as Load.
		/// </summary>
		public static void Load<T>( T appInstance, string name = null, int id = 0, string key = null, string[] listeningUris = null )
			where T : ApplicationMain
		{
			Load( (ApplicationMain)appInstance, name, id, key, listeningUris );
		}
		public static void Unload()
		{
			ApplicationLoader.Stop();
			ApplicationLoader.Close();

			main = null;
		}

		#endregion

		#region Misc

		public static void GcCollectRequire()
		{
			// This requires a loaded application, because main is null before Load and after
			// Unload.
			main.GcCollectRequire();
		}

		#endregion

		#region Registering

		internal static void Register( ApplicationMain mainApp )
		{
			main = mainApp;
		}

		#endregion

		#region Get application

		public static T Get<T>() where T : ApplicationMain
		{
			// Returns null when no app is set or the app is not a T.
			return main as T;
		}

		#endregion
	}
}
