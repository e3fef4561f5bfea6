/*
 * Keeps program data as files under a 'data' folder in the application path and wraps plain file
 * reads and writes. The static constructor creates that folder as hidden the first time the class
 * is used, and Write creates the file's folder (not hidden) where it is missing. Read and Write
 * map a name to '<name>.dat' for binary or '<name>.jso' for JSON content, run it through the
 * serialization parsers and builders, and pass stateVersion along as a named parameter.
 * ReadEntries and WriteEntries wrap a collection in the private Entry record. Read, Write and
 * DeleteFiles log their errors and return a default result instead of throwing.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net.Handlers;
using Drarorel.Serialization;
using Drarorel.Serialization.Binary;
using Drarorel.Serialization.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Drarorel.Utilities
{
	public static class FileUtil
	{
		static FileUtil()
		{
			CreateDataDirectory();
		}

		public static void CreateDataDirectory()
		{
			CreateDirectory(GetDataDirectory(), true);
		}

		public static void CreateDirectory(string dirOrFilePath, bool hidden = false)
		{
			// A path whose last part has an extension is taken as a file path, and its parent
			// folder is created instead: 'data/a/b.dat' creates 'data/a'.
			if (Path.HasExtension(dirOrFilePath))
			{
				dirOrFilePath = Path.GetDirectoryName(dirOrFilePath);
			}

			if (dirOrFilePath != null && !Directory.Exists(dirOrFilePath))
			{
				var di = Directory.CreateDirectory(dirOrFilePath);

				// Hidden is set only on a folder this call creates; an existing folder is left
				// unchanged.
				if (hidden)
				{
					di.Attributes |= FileAttributes.Hidden;
				}
			}
		}

		public static string GetDataDirectory()
		{
			return Path.Combine(ConfigUtil.ApplicationPath, "data");
		}

		public static string GetDataDirectory(bool createIfNotExists)
		{
			if (createIfNotExists)
			{
				CreateDataDirectory();
			}

			return GetDataDirectory();
		}

		public static string GetDataDirectory(string postfixPath, bool createIfNotExists = false)
		{
			// With createIfNotExists, a file-like name such as 'x.dat' creates only its parent
			// folder, which is how Write prepares the folder before opening the file.
			var path = Path.Combine(GetDataDirectory(), postfixPath);

			if (createIfNotExists)
			{
				CreateDirectory(path);
			}

			return path;
		}

		public static void DeleteFiles(string tempPath, bool removeDir = true, bool logError = true)
		{
			if (!Directory.Exists(tempPath))
			{
				return;
			}

			try
			{
				// Only files directly inside the folder are deleted, and Directory.Delete is not
				// recursive, so a folder with subfolders throws. That error, or any file that
				// cannot be deleted, stops the work and is logged when logError is set.
				var files = Directory.GetFiles(tempPath);

				foreach (var file in files)
				{
					Delete(file);
				}

				if (removeDir)
				{
					Directory.Delete(tempPath);
				}
			}
			catch (Exception e)
			{
				if (logError)
				{
					Logger.WriteError(e);
				}
			}
		}

		public static void Delete(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return;
			}

			File.Delete(filePath);
		}

		public static bool Exists(string filePath)
		{
			return File.Exists(filePath);
		}

		public static void WriteBytes(string filePath, byte[] value)
		{
			File.WriteAllBytes(filePath, value);
		}

		public static void WriteString(string filePath, string value)
		{
			File.WriteAllText(filePath, value, Encoding.UTF8);
		}

		public static byte[] ReadBytes(string filePath)
		{
			return File.ReadAllBytes(filePath);
		}

		public static void ReadStream(string filePath, BinaryStream stream)
		{
			using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Copies the whole file, its length cast to int, into the stream. The file is
				// opened read-only, with other readers allowed.
				stream.WriteFrom(fs, (int)fs.Length);
			}
		}

		public static string ReadString(string filePath)
		{
			return File.ReadAllText(filePath, Encoding.UTF8);
		}

		// The newer names of Exists, ReadBytes, WriteBytes, ReadString and WriteString.
		public static bool FileExists(string filePath) { return Exists(filePath); }
		public static byte[] ReadAllBytes(string filePath) { return ReadBytes(filePath); }
		public static void WriteAllBytes(string filePath, byte[] value) { WriteBytes(filePath, value); }
		public static string ReadAllText(string filePath) { return ReadString(filePath); }

		/// <summary>
		/// With createDirectory the file's folder is made first where it is missing.
		/// </summary>
		public static void WriteAllText(string filePath, string value, bool createDirectory = false)
		{
			if (createDirectory) Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
			WriteString(filePath, value);
		}

		/// <summary>
		/// Paths of the files matching the pattern in the folder and all folders below it; none
		/// where the folder is missing.
		/// </summary>
		public static string[] GetFilesRecursive(string directory, string searchPattern)
		{
			return Directory.Exists(directory) ? Directory.GetFiles(directory, searchPattern, SearchOption.AllDirectories) : new string[0];
		}

		/// <summary>
		/// Joins two parts of a path or URL with exactly one '/': ("http://cdn/a/", "/b") gives
		/// "http://cdn/a/b". An empty part gives the other one.
		/// </summary>
		public static string CombinePath(string path, string part)
		{
			if (string.IsNullOrEmpty(path)) return part;
			if (string.IsNullOrEmpty(part)) return path;
			return path.TrimEnd('/', '\\') + "/" + part.TrimStart('/', '\\');
		}

		/// <summary>
		/// Reads the entries from the data file.
		/// </summary>
		/// <typeparam name="T">The items type.</typeparam>
		/// <param name="name">The file name.</param>
		/// <param name="version">The items serialization version.</param>
		/// <param name="stateVersion">Version of the state.</param>
		/// <returns>The <see cref="List{T}"/> items.</returns>
		public static List<T> ReadEntries<T>(string name, int version, int stateVersion = 1) where T : ISerializable, new()
		{
			// Returns null when the file is missing or cannot be read, since Read then gives
			// default(Entry<T>).
			var entry = Read<Entry<T>>(name, version, ContentFormat.Binary, stateVersion);
			if (entry != null)
			{
				return entry.items;
			}

			return null;
		}

		/// <summary>
		/// Reads the specified file as item.
		/// </summary>
		/// <typeparam name="T">The item type.</typeparam>
		/// <param name="name">The file name.</param>
		/// <param name="version">The item serialization version.</param>
		/// <param name="format">The format.</param>
		/// <param name="stateVersion">Version of the state.</param>
		/// <returns>The <see cref="T"/> parsed item.</returns>
		public static T Read<T>(string name, int version, ContentFormat format = ContentFormat.Binary, int stateVersion = 1) where T : ISerializable, new()
		{
			// read file
			var startTime = DateTime.UtcNow;
			string fileName = null;

			try
			{
				// The name becomes a path in the data folder ending in '.dat' or '.jso'; any
				// subfolders written in the name are kept by Path.Combine.
				fileName = GetDataDirectory(name + (format == ContentFormat.Binary ? @".dat" : @".jso"));

				// A missing file returns default(T) at once, but the finally block still logs the
				// duration.
				if (!Exists(fileName)) return default(T);

				switch (format)
				{
					case ContentFormat.Binary:
						{
							// FileShare.ReadWrite lets another handle keep the file open for
							// writing while it is read.
							using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
							using (var rf = new BinaryParser(fs, version))
							{
								// stateVersion is registered on the parser under 'stateVersion'
								// before the object is built.
								rf.Param_Add("stateVersion", stateVersion);

								return rf.To<T>();
							}
						}
					case ContentFormat.Json:
						{
							using (var parser = new JsonParser())
							{
								parser.Deserialize(version, File.ReadAllText(fileName));
								parser.Param_Add("stateVersion", stateVersion);

								return parser.To<T>();
							}
						}
					default:
						throw new NotSupportedException("Not support format of serialization!");
				}
			}
			catch (Exception e)
			{
				// Any failure, including an unsupported format, is logged with the file name and
				// ends in default(T).
				Logger.WriteError(e, string.Format("File: '{0}'", fileName));
			}
			finally
			{
				// Runs on every path and logs how long the read took, in ToDurationString's long
				// format.
				Logger.WriteTrace("File.Read^" + name, string.Format("DURATION: '{0}'", DateTimeUtil.ToDurationString(startTime)));
			}

			return default(T);
		}

		public static bool WriteEntries<T>(string name, Collection<T> items, int version, int stateVersion = 1) where T : ISerializable, new()
		{
			// The Entry carries the same version as the file and a null profile.
			return Write<Entry<T>>(name, new Entry<T>(version, null, items), version, ContentFormat.Binary, stateVersion);
		}

		public static bool Write<T>(string name, ISerializable state, int version, ContentFormat format = ContentFormat.Binary, int stateVersion = 1) where T : ISerializable, new()
		{
			try
			{
				var fileName = GetDataDirectory(name + (format == ContentFormat.Binary ? @".dat" : @".jso"), true);

				// FileMode.Create replaces the content of any existing file with the same name.
				using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					switch (format)
					{
						case ContentFormat.Binary:
							{
								using (var bb = new BinaryBuilder(fs, version))
								{
									bb.Param_Add("stateVersion", stateVersion);

									bb.Serialize(version, state);
								}

								return true;
							}
						case ContentFormat.Json:
							{
								using (var jb = new JsonBuilder())
								{
									jb.Param_Add("stateVersion", stateVersion);

									jb.Serialize(version, state);

									// The builder's JSON text goes through JsonFormatterUtil and
									// StringUtil.ToBytes before it is written to the open stream.
									var buffer = StringUtil.ToBytes(JsonFormatterUtil.ToText(jb.ToString()));
									fs.Write(buffer, 0, buffer.Length);
								}

								return true;
							}
						default:
							throw new NotSupportedException("Not support format of serialization!");
					}
				}
			}
			catch (Exception e)
			{
				// Errors are logged and reported as false, never thrown.
				Logger.WriteError(e);

				return false;
			}
		}

		/// <summary>
		/// Private record for entry files: a version, an optional profile table and the items
		/// collection.
		/// </summary>
		private sealed class Entry<T> : Serializable where T : ISerializable, new()
		{
			public int version;
			public CustomTable profile;
			public Collection<T> items;

			/// <summary>
			/// The parameterless constructor satisfies the new() constraint that
			/// Read&lt;Entry&lt;T&gt;&gt; requires.
			/// </summary>
			public Entry()
			{
			}

			public Entry(int version, CustomTable profile, Collection<T> items)
			{
				this.version = version;
				this.profile = profile;
				this.items = items;
			}

			public override void Serialize(Builder builder)
			{
				// Serialize and Deserialize use the same keys ('version', 'profile', 'items'), and
				// these must stay matched for written files to load.
				builder.Write("version", version);
				builder.Write("profile", profile);
				builder.WriteCollection("items", items);
			}

			public override void Deserialize(Parser parser)
			{
				version = parser.ReadInt32("version");
				profile = parser.ReadTable("profile");
				items = parser.ReadCollection<T>("items");
			}
		}

	}
}
