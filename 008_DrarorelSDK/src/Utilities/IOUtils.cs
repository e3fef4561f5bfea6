using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Drarorel.Utilities;
using Drarorel.Diagnostics;

namespace Drarorel.SDK.Utilities
{
    public static class IOUtils
    {
        public const string ASSETS_DIR = "Assets";

        public const string UNITY3D_EXT = ".unity3d";

        /// <summary>
        /// Combines a path with another path.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="addedPath">Added path.</param>
        public static string CombinePath( this string path , string addedPath )
        {
            // Path.Combine returns addedPath alone when it is rooted, so an absolute second
            // argument replaces the first. The result always uses '/' separators whatever the
            // platform.
            System.String result = System.IO.Path.Combine(path , addedPath);
            return result.ConvertToUnixPathDelimiters();
        }

        /// <summary>
        /// Copies the source file into the destination file.
        /// </summary>
        /// <param name="sourcePath">The source path &#64; type system string.</param>
        /// <param name="destPath">The destination path &#64; system string.</param>
        /// <param name="overwrite">Overwrite flag.</param>
        public static void Copy( System.String sourcePath , System.String destPath , System.Boolean overwrite = false )
        {
            // Throws IOException if destPath exists and overwrite is false. No separator
            // conversion is done here, unlike CopyFile.
            System.IO.File.Copy(sourcePath, destPath, overwrite);
        }

        /// <summary>
        /// Copies the file from one location to another.
        /// </summary>
        /// <param name="source">Source path</param>
        /// <param name="destination">Destination path</param>
        public static void CopyFile( System.String source, System.String destination )
        {
            source = source.ConvertToOsPathDelimiters();
            destination = destination.ConvertToOsPathDelimiters();
            // Never overwrites; an existing destination throws IOException.
            System.IO.File.Copy(source, destination);
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="path">Path.</param>
        public static void DeleteFile( System.String path )
        {
            System.String osPath = path.ConvertToOsPathDelimiters();
            // File.Delete does not throw when the file is absent, so a repeated delete is
            // harmless.
            System.IO.File.Delete(osPath);
        }

        /// <summary>
        /// Moves the file.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="destination">Destination.</param>
        public static void MoveFile( System.String source, System.String destination )
        {
            source = source.ConvertToOsPathDelimiters();
            destination = destination.ConvertToOsPathDelimiters();
            // File.Move throws if the destination already exists; clear it first when replacing.
            System.IO.File.Move(source, destination);
        }

        /// <summary>
        /// Gets the relative path for the argument file from the directory.
        /// </summary>
        /// <returns>The relative path.</returns>
        /// <param name="directoryPath">Directory path.</param>
        /// <param name="filePath">File path.</param>
        public static System.String GetRelativeToDirectoryPath(System.String directoryPath, System.String filePath)
        {
            // The match is case-sensitive and takes the first occurrence. The result keeps the
            // leading separator: "/a" in "/a/b.txt" gives "/b.txt". If directoryPath is absent,
            // IndexOf is -1, so the result drops directoryPath.Length - 1 characters from the
            // front instead of failing.
            System.Int32 index = filePath.IndexOf(directoryPath) + directoryPath.Length;
            return filePath.Substring(index, filePath.Length - index);
        }

        /// <summary>
        /// Gets the seralized data from XML as a string.
        /// </summary>
        /// <returns>The seralized data.</returns>
        /// <param name="xml">XML serializer.</param>
        /// <param name="serializableObject">Serializable object.</param>
        public static System.String GetSerializedData(this XmlSerializer xml , System.Object serializableObject )
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The writer wraps the builder, so the text is read from the builder once the
            // serializer has written into it.
            System.IO.StringWriter writer = new System.IO.StringWriter(stringBuilder);
            xml.Serialize(writer, serializableObject);
            writer.Close();
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Deserializes an XML as a string to an object of defined Type T.
        /// </summary>
        /// <returns>The deserialized object.</returns>
        /// <param name="xml">XML serializer.</param>
        /// <param name="data">Data.</param>
        /// <typeparam name="T">Type of object to be deserialized.</typeparam>
        public static T Desserialize<T>(this XmlSerializer xml , System.String data )
        {
            System.IO.StringReader reader = new System.IO.StringReader(data);
            // The cast throws InvalidCastException when the serializer's type is not assignable to
            // T. Malformed XML throws InvalidOperationException before the reader is closed.
            T result = (T)xml.Deserialize(reader);
            reader.Close();
            return result;
        }

        /// <summary>
        /// Moves all directory content from one place to another.
        /// </summary>
        /// <param name="fromDir">From dir.</param>
        /// <param name="toDir">To dir.</param>
        public static void MoveDirectoryContent( System.String fromDir, System.String toDir )
        {
            // Files are moved and existing targets replaced. Subfolders are merged into the target
            // recursively, but emptied source folders, fromDir included, are left in place.
            Logger.WriteDebug(nameof(IOUtils), "fromDir: " + fromDir + " toDir:" + toDir);

            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }

            var source = new DirectoryInfo(fromDir);
            source.GetFiles().ForEach(f =>
            {
                var path = Path.Combine(toDir, f.Name);
                Logger.WriteDebug(nameof(IOUtils), "Move file to " + path + " | " + f.Name);
                // FileInfo.MoveTo cannot overwrite, so a file of the same name is deleted first.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                f.MoveTo(path);
            });

            source.GetDirectories().ForEach(sd =>
            {
                // Recursion into each subfolder also creates the matching target folder.
                MoveDirectoryContent(sd.FullName, Path.Combine(toDir, sd.Name));
            });
        }

        /// <summary>
        /// Copies all directory content from one place to another.
        /// </summary>
        /// <param name="fromDir">From dir &#64; string.</param>
        /// <param name="toDir">To dir &#64; string.</param>
        /// <param name="overwrite">Overwrite flag.</param>
        public static void CopyDirectoryContent(System.String fromDir, System.String toDir, System.Boolean overwrite = false)
        {
            // Existing files in toDir are kept unless overwrite is set; then a same-named file
            // throws IOException.
            if (!System.IO.Directory.Exists(toDir))
            {
                System.IO.Directory.CreateDirectory(toDir);
            }

            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(fromDir);
            // Both lists are read before any copying, so a toDir nested inside fromDir is created
            // before the listing and is itself copied as a subfolder.
            System.IO.FileInfo[] files = dir.GetFiles();
            System.IO.DirectoryInfo[] subDirs = dir.GetDirectories();

            // Get the files in the directory and copy them to the new location.
            foreach (System.IO.FileInfo f in files)
            {
                System.String temppath = Path.Combine(toDir, f.Name);
                f.CopyTo(temppath, overwrite);
            }

            // Copy subdirectories and their contents to the new location.
            foreach (System.IO.DirectoryInfo dirInfo in subDirs)
            {
                System.String temppath = Path.Combine(toDir, dirInfo.Name);
                CopyDirectoryContent(dirInfo.FullName, temppath, overwrite);
            }
        }

        /// <summary>
        /// Converts an absolute file path to an Unity project's relative path.
        /// </summary>
        /// <param name="file">File.</param>
        public static System.String AbsoluteToUnityProjectPath(System.String file)
        {
            // Application.dataPath uses '/', so the path is normalized before matching.
            file = file.ConvertToUnixPathDelimiters();

            System.String assetFolder = UnityEngine.Application.dataPath;
            // The match is case-sensitive. When dataPath is not in the path, startIndex is -1 and
            // the Substring offset is wrong rather than an error.
            System.Int32 startIndex = file.IndexOf(assetFolder);

            // "/proj/Assets/a/b.png" with dataPath "/proj/Assets" gives "Assets/a/b.png".
            System.String result = ASSETS_DIR + file.Substring(startIndex + assetFolder.Length);

            return result;
        }

        /// <summary>
        /// Gets the file name from a path.
        /// </summary>
        /// <returns>The file name.</returns>
        /// <param name="filePath">File path.</param>
        public static String GetFileName(String filePath)
        {
            // Only '/' is treated as a separator.
            var pathParts = filePath.Split('/');
            var fileName = pathParts[pathParts.Length - 1];
            var fileNameSplit = fileName.Split('.');
            // Everything after the first dot is dropped: "a/b.tar.gz" gives "b", and ".hidden"
            // gives "".
            return fileNameSplit[0];
        }

        /// <summary>
        /// Gets the file extension from its file path.
        /// </summary>
        /// <returns>The file extension.</returns>
        /// <param name="filePath">File path.</param>
        public static String GetFileExtension(String filePath)
        {
            // Returned without the dot. A path with no dot returns the whole path, and a dot in a
            // folder name is picked up when the file itself has none.
            return filePath.Split('.').Last();
        }
    }
}
