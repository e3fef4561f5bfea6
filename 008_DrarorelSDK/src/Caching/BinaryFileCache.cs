/*
 * Caches byte arrays as files, one "<key>.bytes" file per key in a directory under the application
 * path, with a cache.dat table that holds each key's write time, SHA-1 hash, size and optional
 * custom metadata. BinaryFileCache rejects empty data and data larger than the whole limit, then
 * hands the work to the base cache, whose storage is the nested Storage. Storage keeps the total
 * size and a list of keys in write-time order in memory, and the constructor calls Initialize so
 * that both are rebuilt from cache.dat before first use. When a write would pass the limit, Set
 * deletes the oldest entries first, and any failed step deletes the key's file and metadata again.
 */
namespace Drarorel.SDK.Caching
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;

    using Drarorel.Caching;
    using Drarorel.Collections;
    using Drarorel.Diagnostics;
    using Drarorel.Runtime;
    using Drarorel.SDK.Utilities;
    using Drarorel.Utilities;

    public class BinaryFileCache : BinaryCache<BinaryFileCache.Storage>
    {
        /// <summary>
        /// Default name of the directory that holds the cache files and cache.dat.
        /// </summary>
        public const string CACHE_STORAGE_PATH_DEFAULT = "BinaryCache";

        /// <summary>
        /// Default memory cache limit
        /// </summary>
        public const long CACHE_STORAGE_MAX_CACHE_SIZE = 50 * 1024 * 1024;

        /// <summary>
        /// Appended to every key to form its file name; Clear strips it off again to get the key
        /// back.
        /// </summary>
        private const string CACHE_EXTENSION = ".bytes";

        private const string CACHE_METADATA = "cache.dat";
        /// <summary>
        /// Entry names inside each key's own metadata table.
        /// </summary>
        private const string CACHE_METADATA_KEY_SIZE = "size";
        private const string CACHE_METADATA_KEY_HASHSUM = "hashsum";
        private const string CACHE_METADATA_KEY_TIME = "time";
        private const string CACHE_EXTRA_CUSTOM_METADATA = "custom";

        /// <summary>
        /// Version number passed to both FileUtil.Write and FileUtil.Read for cache.dat.
        /// </summary>
        private const int CACHE_METADATA_VERSION = 0;

        public BinaryFileCache(
            string cacheStoragePath = CACHE_STORAGE_PATH_DEFAULT,
            long maxCacheSize = CACHE_STORAGE_MAX_CACHE_SIZE,
            TimeSpan expireTime = default(TimeSpan))
        {
            this.storage = new Storage(ConfigUtil.ApplicationCachePath, cacheStoragePath, maxCacheSize, expireTime);
            // Initialize loads cache.dat here, so currentCacheSize and the age order are set
            // before the first Set.
            this.storage.Initialize();
        }

        public override void SetAsync(
            string key,
            BinaryCacheItem data,
            RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            // Rejected input calls onCompleted directly on the calling thread. Null or empty bytes
            // give InvalidInputData, and an item larger than the whole limit, such as 60 MB
            // against the 50 MB default, fails at once because no amount of eviction could make
            // room for it.
            if (CollectionUtil.IsNullOrEmpty(data.Bytes))
            {
                onCompleted(new RuntimeCompletion<VoidResult, CacheOperationErrorType>(CacheOperationErrorType.InvalidInputData));
            }
            else if (data.Bytes.Length > this.storage.maxCacheSize)
            {
                onCompleted(new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                    CacheOperationErrorType.OperationFailed, "File is too large to cache"));
            }
            else
            {
                base.SetAsync(key, data, onCompleted);
            }
        }

        /// <summary>
        /// Makes the same two checks as SetAsync and returns the completion instead of calling
        /// back.
        /// </summary>
        public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, BinaryCacheItem data)
        {
            if (CollectionUtil.IsNullOrEmpty(data.Bytes))
            {
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(CacheOperationErrorType.InvalidInputData);
            }

            if (data.Bytes.Length > this.storage.maxCacheSize)
            {
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(CacheOperationErrorType.OperationFailed, "File is too large to cache");
            }

            return base.Set(key, data);
        }

        public class Storage : BinaryCacheStorage
        {
            protected internal readonly string persistentDataPath;

            protected internal readonly string cacheStoragePath;

            /// <summary>
            /// Maps each key to its own table of time, hash, size and optional custom metadata; it
            /// is the content written to cache.dat.
            /// </summary>
            protected CustomTable FilesMetadata;
            /// <summary>
            /// Maps write time to key and keeps the oldest first. Keys are DateTime values, so Set
            /// gives a write in the same clock tick as another the next free tick.
            /// </summary>
            protected SortedList<DateTime, string> filesMetadataSortedList = new SortedList<DateTime, string>();

            /// <summary>
            /// Leaves both paths null.
            /// </summary>
            public Storage()
            {
            }

            public Storage(string persistentDataPath, string cacheStoragePath, long maxCacheSize, TimeSpan expireTime)
                : base(0, maxCacheSize, expireTime)
            {
                this.persistentDataPath = persistentDataPath;
                this.cacheStoragePath = cacheStoragePath;
            }

            public override bool Has(string key)
            {
                // Checks only whether the file exists, not whether the key has metadata.
                var path = this.GetFileCachePath(key);
                return FileUtil.FileExists(path);
            }

            public override RuntimeCompletion<BinaryCacheItem, CacheOperationErrorType> Get(string key)
            {
                try
                {
                    // Reads the whole file; a missing or unreadable file becomes OperationFailed
                    // carrying the exception, and the stored hash and size are not compared.
                    var bytes = FileUtil.ReadAllBytes(this.GetFileCachePath(key));
                    return new RuntimeCompletion<BinaryCacheItem, CacheOperationErrorType>(new BinaryCacheItem(bytes));
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<BinaryCacheItem, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex);
                }
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, BinaryCacheItem data)
            {
                // The flag is cleared before every early return, so the finally block deletes this
                // key's file and metadata after any failed step, which also removes an earlier
                // copy stored under the same key.
                var completeSucces = true;
                try
                {
                    try
                    {
                        FileUtil.CreateDirectory(this.GetFileCacheDirectoryPath());
                    }
                    catch (Exception ex)
                    {
                        completeSucces = false;
                        return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                            CacheOperationErrorType.OperationFailed, ex, "Could not create cache directory!");
                    }

                    try
                    {
                        // For example, with a 50 MB limit, 48 MB in use and 5 MB to write, 53 >
                        // 50, so the oldest entries are deleted until at most 45 MB remain.
                        if (this.currentCacheSize + data.Bytes.Length > this.maxCacheSize)
                        {
                            Logger.WriteDebug("FileCache",
                                              string.Format(
                                                  "Maximum cache size {0} is reached, available size is only {1} and we need {2} bytes. Old cached files will be removed.",
                                                  this.maxCacheSize,
                                                  this.maxCacheSize - this.currentCacheSize,
                                                  data.Bytes.Length));

                            if (CollectionUtil.IsNotNullOrEmpty(this.filesMetadataSortedList))
                            {
                                // Each pass deletes the key with the oldest time through
                                // DeleteFile, which lowers currentCacheSize and drops that key
                                // from the list; once the list is empty the write goes ahead
                                // regardless.
                                while (this.currentCacheSize + data.Bytes.Length > this.maxCacheSize && this.filesMetadataSortedList.Count > 0)
                                {
                                    var fileName = this.filesMetadataSortedList.First().Value;
                                    this.DeleteFile(fileName);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        completeSucces = false;
                        return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                            CacheOperationErrorType.OperationFailed,
                            ex,
                            "Could not free up enough space to cache data!");
                    }

                    try
                    {
                        // Replaces any file already stored for the key.
                        FileUtil.WriteAllBytes(this.GetFileCachePath(key), data.Bytes);
                    }
                    catch (Exception ex)
                    {
                        completeSucces = false;
                        return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                            CacheOperationErrorType.OperationFailed, ex, "Could not write data!");
                    }

                    try
                    {
                        // An existing key reuses its table and gets new time, hash and size
                        // values. Its old time entry is removed from the sorted list here.
                        var metadata = this.FilesMetadata.ContainsKey(key)
                                           ? this.FilesMetadata.GetTable(key)
                                           : new CustomTable();
                        this.filesMetadataSortedList.Remove(metadata.GetDateTime(CACHE_METADATA_KEY_TIME));

                        var time = DateTime.UtcNow;
                        while (this.filesMetadataSortedList.ContainsKey(time))
                        {
                            time = time.AddTicks(1);
                        }

                        metadata.Add(CACHE_METADATA_KEY_TIME, time);
                        string hashString;
                        using (var sha1 = new SHA1CryptoServiceProvider())
                        {
                            // The stored hash is the Base64 text of the 20-byte SHA-1 digest of
                            // the bytes.
                            hashString = Convert.ToBase64String(sha1.ComputeHash(data.Bytes));
                        }

                        metadata.Add(CACHE_METADATA_KEY_HASHSUM, hashString);
                        // The size counts the new bytes in place of the ones a key set again had.
                        this.currentCacheSize += data.Bytes.Length - metadata.GetInt64(CACHE_METADATA_KEY_SIZE);
                        // The size is stored only after the difference is taken, so the difference
                        // reads the previous size: a key set again going from 3000 to 5000 bytes
                        // adds 2000.
                        metadata.Add(CACHE_METADATA_KEY_SIZE, data.Bytes.Length);
                        if (data.Metadata != null)
                        {
                            // The table is reused for a key that is set again, so a write without
                            // Metadata leaves any earlier custom entry in place.
                            metadata.Add(CACHE_EXTRA_CUSTOM_METADATA, data.Metadata);
                        }

                        this.FilesMetadata.Add(key, metadata);

                        // The metadata is saved before the new time is added to the in-memory
                        // sorted list, so a failed save leaves it out of the list.
                        FileUtil.Write<CustomTable>(string.Concat("../", this.cacheStoragePath, "/cache.dat"), FilesMetadata, CACHE_METADATA_VERSION);
                        // The time was made free above, so the add does not throw.
                        this.filesMetadataSortedList.Add(time, key);
                    }
                    catch (Exception ex)
                    {
                        completeSucces = false;
                        return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                            CacheOperationErrorType.OperationFailed, ex, "Could not update metadata!");
                    }
                }
                finally
                {
                    // Errors from the cleanup are swallowed, so the caller still gets the
                    // completion from the step that failed.
                    if (!completeSucces)
                    {
                        try
                        {
                            this.DeleteFile(key);
                        }
                        catch
                        {
                            // don't handle this exception
                        }
                    }
                }

                // Reached only when every step succeeded and the flag is still true.
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(string key)
            {
                try
                {
                    // Any exception from DeleteFile becomes OperationFailed carrying it.
                    this.DeleteFile(key);
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex, "Could not remove cache item!");
                }
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear()
            {
                try
                {
                    // The key is the file name less only its last extension, .bytes, so a key
                    // with a dot in it stays whole and DeleteFile drops its file and metadata.
                    string[] files = FileUtil.GetFilesRecursive(this.GetFileCacheDirectoryPath(), "*");
                    if (CollectionUtil.IsNotNullOrEmpty(files))
                    {
                        // Files are deleted one at a time, so an exception stops the loop, returns
                        // a failure and leaves the remaining files in place.
                        for (int i = 0; i < files.Length; i++)
                        {
                            string fileName = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                            this.DeleteFile(fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex, "Could not clear cache!");
                }
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            /// <summary>
            /// Rebuilds the current size and the age order from cache.dat. A failure part-way is
            /// printed to the console and the cache starts empty, as for an unreadable file.
            /// </summary>
            internal void Initialize()
            {
                try
                {
                    // Reads "../<cacheStoragePath>/cache.dat", the same path string that Set
                    // writes to; a null result starts with an empty table.
                    this.FilesMetadata = FileUtil.Read<CustomTable>(string.Concat("../", this.cacheStoragePath, "/cache.dat"), CACHE_METADATA_VERSION)
                                         ?? new CustomTable();
                    foreach (var item in this.FilesMetadata)
                    {
                        // Entries that are not CustomTable are skipped, so they count toward
                        // neither the size nor the age order. Two entries with the same time make
                        // SortedList.Add throw, which leads to the empty-cache recovery below.
                        var fileMetadata = item.Value as CustomTable;
                        if (fileMetadata != null)
                        {
                            this.currentCacheSize += fileMetadata.GetInt64(CACHE_METADATA_KEY_SIZE);
                            this.filesMetadataSortedList.Add(fileMetadata.GetDateTime(CACHE_METADATA_KEY_TIME), item.Key);
                        }
                    }

                    Logger.WriteDebug("FileCache", "File cache created  currentCacheSize=" + this.currentCacheSize);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to Load cache meta data. Reason: " + ex.Message);
                    this.FilesMetadata = new CustomTable();
                    this.filesMetadataSortedList.Clear();
                    this.currentCacheSize = 0;
                }
            }

            private string GetFileCachePath(string key)
            {
                // With the defaults, key "avatar" maps to "avatar.bytes" inside the "BinaryCache"
                // directory under ConfigUtil.ApplicationPath.
                return FileUtil.CombinePath(this.GetFileCacheDirectoryPath(), key + CACHE_EXTENSION);
            }

            private string GetFileCacheDirectoryPath()
            {
                return FileUtil.CombinePath(ConfigUtil.ApplicationPath, this.cacheStoragePath);
            }

            private void DeleteFile(string key)
            {
                // The file is removed first; a key without metadata loses only its file, while one
                // with metadata also has its size subtracted and is dropped from the table and
                // from the sorted list.
                var filePath = this.GetFileCachePath(key);
                IOUtils.DeleteFile(filePath);

                var data = this.FilesMetadata.GetTable(key);
                if (CustomTable.IsNotNullOrEmpty(data))
                {
                    this.currentCacheSize -= data.GetInt64(CACHE_METADATA_KEY_SIZE);
                    var time = data.GetDateTime(CACHE_METADATA_KEY_TIME);

                    if (!this.FilesMetadata.Remove(key))
                    {
                        // Reached only when the entry was found a moment earlier but Remove still
                        // reports it missing.
                        Logger.WriteWarning("FileCache", "File name  " + key + " wasn't found in metadata list");
                    }

                    if (!this.filesMetadataSortedList.Remove(time))
                    {
                        Logger.WriteWarning("FileCache", "The date time " + time + " wasn't found in metadata sorted list");
                    }
                }
            }
        }
    }
}
