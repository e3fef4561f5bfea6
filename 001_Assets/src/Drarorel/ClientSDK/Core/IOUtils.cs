#region Using Directives

using System;
using System.Text;
using System.IO;
using System.Linq;

using UnityEngine;

using Drarorel.Diagnostics;
using Drarorel.SDK.Utilities;

#endregion

namespace Drarorel.ClientSDK.Core
{
    /// <summary>
    /// Provides a set of static methods for working with files, and directories.
    /// </summary>
    public static class IOUtils
    {
        public const string RESOURCES_RELATIVE_PATH = "Assets/Resources";
        public const string ASSETS_DIR = "Assets";
        public const string RESOURCES_DIR = "Resources";
        public const string UNITY3D_EXT = "unity3d";

        const char UNIX_STYLE_DELIMITER = '/';
        const char WINDOWS_STYLE_DELIMITER = '\\';
	
        /// <summary>
        /// Combine current path with another
        /// </summary>
        /// <param name="path">First path</param>
        /// <param name="addedPath">Second path</param>
        /// <returns>Combined path</returns>
        public static string CombinePath(this string path, string addedPath)
        {
            // Path.Combine may insert the platform separator, so the result is normalised to '/'.
            // If addedPath is rooted, Path.Combine returns it alone.
            return ConvertToUnixPathDelimiters(Path.Combine(path, addedPath));
        }

        /// <summary>
        /// Convert delimeters to uni style
        /// </summary>
        /// <param name="path">String to convert</param>
        /// <returns>Converted string</returns>
        private static string ConvertToUnixPathDelimiters(string path)
        {
            return path.Replace(WINDOWS_STYLE_DELIMITER, UNIX_STYLE_DELIMITER);
        }

        /// <summary>
        /// Write all data in file
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <param name="bytes">Data to write</param>
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Create directory
        /// </summary>
        /// <param name="path">Path to create</param>
        public static void CreateDirectory(string path)
        {
            path = ConvertToOsPathDelimiters(path);
			// Directory.CreateDirectory also creates missing parents.
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
        }

        /// <summary>
        /// Write all text in file
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <param name="content">Text to write</param>
        public static void WriteAllText(string path, string content)
        {
            File.WriteAllText(ConvertToOsPathDelimiters(path), content, Encoding.UTF8);
        }

        /// <summary>
        /// Read all bytes from file
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>Bytes array</returns>
        public static byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(ConvertToOsPathDelimiters(path));
        }

        /// <summary>
        /// Get directory name from path
        /// </summary>
        /// <param name="path">Path to directory</param>
        /// <returns>Directory name</returns>
        public static string GetDirectoryName(string path)
        {
            // A path ending in a separator yields an empty string, because the last split segment
            // is empty. For "a/b/" the result is "", not "b".
            return ConvertToUnixPathDelimiters(path)
                    .Split(UNIX_STYLE_DELIMITER)
                    .Last();
        }

        /// <summary>
        /// Get path from file path
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>Path</returns>
        public static string GetDirectoryPathFromFilePath(string path)
        {
            var dirs = ConvertToUnixPathDelimiters(path)
                                .Split(UNIX_STYLE_DELIMITER);
            // Keep all but the last
            return dirs.SubArray(0, dirs.Length - 1)
                        .Join(UNIX_STYLE_DELIMITER);
        }

        /// <summary>
        /// Get list of recursive files with path
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="searchPattern">Search pattern</param>
        /// <returns>files array</returns>
        public static string[] GetFilesRecursive(string path, string searchPattern = "*")
        {
            path = ConvertToOsPathDelimiters(path);

            var files = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
            // Input is converted to platform separators for the file system, and results are
            // returned with '/' so callers see one form.
            return files.Select(x => ConvertToUnixPathDelimiters(x)).ToArray();
        }

        /// <summary>
        /// Get list of not recursive files with path
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="searchPattern">Search pattern</param>
        /// <returns>files array</returns>
        public static string[] GetFiles(string path, string searchPattern = "*")
        {
            path = ConvertToOsPathDelimiters(path);

            var files = Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
            return files.Select(x => ConvertToUnixPathDelimiters(x)).ToArray();
        }

        /// <summary>
        /// Get path of directories
        /// </summary>
        /// <param name="path">path to directory</param>
        /// <returns>list of directories</returns>
        public static string[] GetDirectories(string path)
        {
            var files = Directory.GetDirectories(ConvertToOsPathDelimiters(path));
            return files.Select(x => ConvertToUnixPathDelimiters(x)).ToArray();
        }

        /// <summary>
        /// Read all text from file
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>string</returns>
        public static string ReadAllText(string path)
        {
            return File.ReadAllText(ConvertToOsPathDelimiters(path));
        }

        /// <summary>
        /// Copy file
        /// </summary>
        /// <param name="source">Source file</param>
        /// <param name="destination">Destination file</param>
        public static void CopyFile(string source, string destination)
        {
            source = ConvertToOsPathDelimiters(source);
            destination = ConvertToOsPathDelimiters(destination);
            
            File.Copy(source, destination);
        }

        /// <summary>
        /// Delete file
        /// </summary>
        /// <param name="path">File path</param>
        public static void DeleteFile(string path)
        {
            File.Delete(ConvertToOsPathDelimiters(path));
        }

        /// <summary>
        /// Move file from source to destination
        /// </summary>
        /// <param name="source">Source file</param>
        /// <param name="destination">Destination file</param>
        public static void MoveFile(string source, string destination)
        {
            source = ConvertToOsPathDelimiters(source);
            destination = ConvertToOsPathDelimiters(destination);
            
            File.Move(source, destination);
        }

        /// <summary>
        /// Checks if file exists in path
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>True if exist, otherwise false</returns>
        public static bool FileExists(string path)
        {
            path = ConvertToOsPathDelimiters(path);

            return File.Exists(path);
        }

        /// <summary>
        /// Convert path to OS style
        /// </summary>
        /// <param name="path">Path to convert</param>
        /// <returns>Converted string</returns>
        private static string ConvertToOsPathDelimiters(string path)
        {
            // Both separator styles map to the platform one. On a Unix-like system a literal
            // backslash in a name also becomes '/'.
            return path
                        .Replace(UNIX_STYLE_DELIMITER, Path.DirectorySeparatorChar)
                        .Replace(WINDOWS_STYLE_DELIMITER, Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Get relative path
        /// </summary>
        /// <param name="directoryPath">Base path</param>
        /// <param name="filePath">Path to file</param>
        /// <returns>Relative path</returns>
        public static string GetRelativeToDirectoryPath(string directoryPath, string filePath)
        {
            // If directoryPath is not found, IndexOf returns -1 and the result drops the first
            // directoryPath.Length - 1 characters of filePath instead. For example, "a/b" against
            // "x/a/b/c.txt" gives "/c.txt", with the leading separator kept.
            int indexOfDir = filePath.IndexOf(directoryPath) + directoryPath.Length;
            return filePath.Substring(indexOfDir, filePath.Length - indexOfDir);
        }

        /// <summary>
        /// Recursively deletes a directory and all of its contents.
        /// </summary>
        /// <param name="dir">Directory to delete</param>
        public static void DeleteDirRecursive(DirectoryInfo dir)
        {
            // Subdirectories and files are emptied first, because DirectoryInfo.Delete() without
            // the recursive flag fails on a non-empty directory.
            dir.GetDirectories()
                .ForEach(x => DeleteDirRecursive(x));
            dir.GetFiles()
                .ForEach(x => x.Delete());

            dir.Delete();
        }

        /// <summary>
        /// Delete directory recursive
        /// </summary>
        /// <param name="path">Directory path</param>
        public static void DeleteDirRecursive(string path)
        {
            // A missing directory is ignored rather than throwing.
            if (Directory.Exists(path)) {
                DeleteDirRecursive(new DirectoryInfo(path));
            }
        }

        /// <summary>
        /// Move directory content
        /// </summary>
        /// <param name="fromDir">Source directory</param>
        /// <param name="toDir">Target directory</param>
        public static void MoveDirectoryContent(string fromDir, string toDir) {
            Logger.WriteDebug("IOUtils", "fromDir: " + fromDir + " toDir:" + toDir);
            if (!Directory.Exists(toDir)) {
                Directory.CreateDirectory(toDir);
            }

            DirectoryInfo dir = new DirectoryInfo(fromDir);

            dir.GetFiles().ForEach(f => {
                var filePathInToDir = Path.Combine(toDir, f.Name);
                Logger.WriteDebug("IOUtils", "Move file to " + filePathInToDir + " | " + f.Name);
                // File.Move-style MoveTo does not replace an existing target here, so any file
                // with the same name is deleted first. That makes the move an overwrite.
                if (File.Exists(filePathInToDir)) {
                    File.Delete(filePathInToDir);
                }
 
                f.MoveTo(filePathInToDir);
            });

            // Source subdirectories are left in place, now emptied of files. Only the contents are
            // moved.
            dir.GetDirectories().ForEach(sd => {
                MoveDirectoryContent(sd.FullName, Path.Combine(toDir, sd.Name));
            });
        }

        /// <summary>
        /// Copy directory content
        /// </summary>
        /// <param name="fromDir">Source directory</param>
        /// <param name="toDir">Target directory</param> 
        /// <param name="overwrite">Flag to overwrite existing directory</param> 
        public static void CopyDirectoryContent(string fromDir, string toDir, bool overwrite = false) {
            if (!Directory.Exists(toDir)) {
                Directory.CreateDirectory(toDir);
            }

            DirectoryInfo dir = new DirectoryInfo(fromDir);
            FileInfo[] files = dir.GetFiles();
            DirectoryInfo[] dirs = dir.GetDirectories();

            foreach (FileInfo file in files) {
                string filePathInToDir = Path.Combine(toDir, file.Name);
                // When overwrite is false, an existing target file throws and stops the copy
                // partway.
                file.CopyTo(filePathInToDir, overwrite);
            }
 
            foreach (DirectoryInfo subdir in dirs) {
                string dirPathInToDir = Path.Combine(toDir, subdir.Name);
                CopyDirectoryContent(subdir.FullName, dirPathInToDir, overwrite);
            }
        }

        public static string AbsoluteToUnityProjectPath(string file)
        {
            file = ConvertToUnixPathDelimiters(file);
            var dataPath = Application.dataPath;
            // This assumes the file lies under Application.dataPath after separators become '/'.
            // Without a match, IndexOf gives -1 and the substring starts at dataPath.Length - 1.
            int indexOfAssets = file.IndexOf(dataPath);
            return ASSETS_DIR + file.Substring(indexOfAssets + dataPath.Length);
        }

        public static string AbsoluteToUnityResourcesPath(string file)
        {
            file = ConvertToUnixPathDelimiters(file);
            var resourcesPath = IOUtils.CombinePath(Application.dataPath, RESOURCES_DIR);
            // CombinePath also turns separators to '/', so both sides are compared in the same
            // form. A file outside Resources gives -1 here and a shifted substring.
            int indexOfAssets = file.IndexOf(resourcesPath);
            string result = file.Substring(indexOfAssets + resourcesPath.Length);
            return RemoveForwardSlash(result);
        }

        static string RemoveForwardSlash(string v)
        {
            // Remove the forward slash of the absolute asset path
            if (v.Length > 0 && v[0] == '/')
            {
                v = v.Substring(1);
            }
            return v;
        }

        public static string AbsoluteToUnityResourcesFile(string file)
        {
            var path = AbsoluteToUnityResourcesPath(file);
            // remove the extension :(
            int lastPeriodIndex = path.LastIndexOf('.');

            // Without a period the path is returned unchanged. The period search also covers
            // folder names, so "a.b/c" becomes "a".
            if (lastPeriodIndex != -1)
            {
                return path.Remove(lastPeriodIndex);
            }

            return path;
        }

        public static bool IsUnityResourceFile(string file)
        {
            var relativeResourcesPath = RESOURCES_RELATIVE_PATH;

            // This is a plain substring test, so "Assets/Resources" may appear anywhere in the
            // path. The match is culture-sensitive and case-sensitive.
            return file.IndexOf(relativeResourcesPath) > -1;
        }

        public static string UnityProjectToResourcesPath(string file)
        {
            var relativeResourcesPath = RESOURCES_RELATIVE_PATH;

            var pathIndex = file.IndexOf(relativeResourcesPath);
            var result = file.Substring(pathIndex + relativeResourcesPath.Length);

            return RemoveForwardSlash(result);
        }

        public static string UnityProjectToResourcesFile(string file)
        {
            var path = UnityProjectToResourcesPath(file);
            // This cuts at the first period of the file name, so folder names are kept whole.
            // AbsoluteToUnityResourcesFile cuts at the last period instead.
            int nameStart = path.LastIndexOf(UNIX_STYLE_DELIMITER) + 1;
            int periodIndex = path.IndexOf('.', nameStart);
            var result = periodIndex != -1 ? path.Remove(periodIndex) : path;
            return RemoveForwardSlash(result);
        }

        public static string GetFileName(string filePath)
        {
            var segments = filePath.Split('/');
            // Only '/' separates segments here. The name is cut at its first period, so
            // "a/b.tar.gz" gives "b".
            return segments[segments.Length - 1].Split('.')[0];
        }

        public static string GetFileExtension(string filePath)
        {
           // A name without a period returns the whole path, because Last() takes the only
           // segment.
           return filePath.Split('.')
                          .Last();
        }
    }
}
