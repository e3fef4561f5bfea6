/*
 * Runs one process-wide application through its lifecycle using static shared state. Open parses a
 * space-separated argument string into ApplicationManager attributes, fetches the registered
 * ApplicationMain and runs its create hooks. Start, Stop and Close then call the matching hooks
 * and advance the state. Once the app exists, hook errors go to app.SendError instead of being
 * rethrown.
 */
using System;
using Drarorel.Utilities;
using Drarorel.Runtime;
using Drarorel.Diagnostics;

namespace Drarorel
{
	public static class ApplicationLoader
	{
		#region Vars

		private static State state;
		private static bool console;
		private static ApplicationMain app;

		#endregion

		#region Open/Close

		public static void Open(string args)
		{
			String[] appArgs;

			// Name and ID are required, so an argument string with fewer than two space-separated
			// parts throws.
			if( StringUtil.IsNullOrEmpty( args ) || (appArgs = args.Split( ' ' )).Length < 2 )
				throw new ArgumentNullException( "ApplicationLoader.Open^args" );

			try { /***** Initialise *****/
				// Set application attr
				ApplicationManager.Name		= Trim( appArgs[0] );
				ApplicationManager.ID		= Convert.ToInt32( Trim( appArgs[1] ) );
				ApplicationManager.Key		= ( appArgs.Length < 3 ? null : Trim( appArgs[2] ) );
				ApplicationManager.ConfigPath = ( appArgs.Length < 4 ? null : Trim( appArgs[3] ) );

				// Check state
				if( state == State.Closed && app == null )
					state = State.Unknown;
				// A closed loader with no app was just reset to Unknown so it can reopen. Any
				// other state from Initialised on returns here, after the attributes above were
				// already rewritten.
				if( state >= State.Initialised )
					return;

				// Set state
				var setState = false;
				// The lock re-reads the state, so only the first of several concurrent callers
				// goes on to create the app.
				lock( typeof( ApplicationLoader ) ) {
					setState = state >= State.Initialised;
					state = State.Initialised;
				}
				if( setState == false ) {
					// Get app
					if( (app = ApplicationManager.Get<ApplicationMain>()) == null )
						console = false;

					// Check app
					if( app == null ) {
						state = State.Unknown;
						throw new ApplicationException( "Application class derived from ApplicationMain doesn't registered!" );
					}

					app.Create();
					app.OnCreate();
				}
			} catch( Exception e ) /***** Initialise *****/ {
				// Failures before an app exists, such as a missing registration, are logged and
				// rethrown. Later failures go to SendError, and Open still ends in Opened.
				if( app == null ) {
					Logger.WriteError( e, "ApplicationLoader.Create" );
					throw e;
				}
				app.SendError( typeof( ApplicationLoader ), "ApplicationLoader.Create", null, e, false, console );
			}

			state = State.Opened;
		}
		public static void Start( string uris )
		{
			if( app != null ) {
				try {
					app.Start( uris, new ApplicationContext() );
					app.Started();
				} catch( Exception e ) { /***** OnStart *****/
					app.SendError( typeof( ApplicationLoader ), "ApplicationLoader.Start", null, e, false, console );
				}
			}

			state = State.Started;
		}
		public static void Stop()
		{
			if( app != null ) {
				try {
					app.Stop();
					app.OnStop();
				} catch( Exception e ) /***** OnStop *****/ {
					app.SendError( typeof( ApplicationLoader ), "ApplicationLoader.Stop", null, e, false, console );
				}
			}

			state = State.Stopped;
		}
		public static void Close()
		{
			if( state < State.Initialised )
				return;

			if( app != null ) {
				try {
					app.Close();
					app.OnClose();
				} catch( Exception e ) /***** OnClose *****/ {
					app.SendError( typeof( ApplicationLoader ), "ApplicationLoader.Close", null, e, false, console );
				} finally {
					// The app is cleared even when a hook fails, so the next Open fetches it
					// again.
					app = null;
				}
			}

			state = State.Closed;
		}

		private static string Trim( string value )
		{
			// Strips one character from each end, matching the quotes ApplicationManager.Load
			// adds: "'7'" gives 7 and "''" gives null. A one-character value is returned
			// unchanged.
			if( string.IsNullOrEmpty( value ) )
				return null;
			if( value.Length < 2 )
				return value;

			value = value.Substring( 1, value.Length - 2 );

			return string.IsNullOrEmpty( value ) ? null : value;
		}

		#endregion

		#region Structures

		/// <summary>
		/// Open and Close compare states with &gt;= and &lt;, so this declaration order matters.
		/// </summary>
		private enum State : byte
		{
			Unknown = 0,
			Initialised,
			Opened,
			Started,
			Stopped,
			Closed,
		}

		#endregion
	}
}
