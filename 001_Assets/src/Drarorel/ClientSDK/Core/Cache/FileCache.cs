/*
 * Stores byte arrays as files under a BinaryCache directory, with one file per key named after the
 * key plus an extension. Each async method wraps its work in a closure and queues it on the
 * BinaryCacheWorker through AddTask. When the file operation finishes, the callback is posted to
 * the main thread through the application framework's dispatcher. Operations on the same key are
 * serialized by locking on the interned key string, because interning gives one shared object per
 * distinct key value. Has runs synchronously on the caller's thread without taking the lock.
 */
using System;
using System.IO;
using Drarorel.Diagnostics;
using Drarorel.Threading;
using UnityEngine;

namespace Drarorel.ClientSDK.Core.Cache
{
	public class FileCache : IBinaryCache
	{

		private const string CACHE_STORAGE_PATH = "BinaryCache";
		private const string CACHE_EXTENSION = ".binaryCache";

		public FileCache ()
		{
		}

		private string GetFileCachePath(string key)
		{
			// For key "abc", the file is BinaryCache/abc.binaryCache, with the separator chosen by
			// IOUtils.
			return IOUtils.CombinePath(CACHE_STORAGE_PATH, key + CACHE_EXTENSION);
		}

		public bool Has(string key)
		{
			var storagePath = this.GetFileCachePath(key);
			return IOUtils.FileExists(storagePath);
		}

		private byte[] Get(string key)
		{
			var storagePath = this.GetFileCachePath(key);

			byte[] data = null;
			// C# locks are reentrant, so GetAsync can call this method while it already holds the
			// same key lock.
			lock (string.Intern(key)) {
				data = IOUtils.ReadAllBytes(storagePath);	
			}
			return data;
		}

		public void GetAsync(string key, Action<byte[]> onDone)
		{
			Action<object> fn = x => {
				lock (string.Intern(key)) {
					var data = this.Get(key);
					// The framework is fetched inside the worker closure, at the time the task
					// runs.
					var fw = ApplicationManager.Get<ApplicationFramework>();
					fw.Dispatcher.MainThreadExecute(()=>{
						// The data is read before the dispatch, so the callback receives whatever
						// the file held at that moment.
						Helpers.Dispatch(onDone, data);
					});
				}
			};

			this.AddTask(fn);
		}

		private void Set(string key, byte[] data)
		{
			var storagePath = this.GetFileCachePath(key);

			lock (string.Intern(key)) {
				// Creates the directory before writing, so the first write succeeds on a fresh
				// install.
				IOUtils.CreateDirectory(CACHE_STORAGE_PATH);
				IOUtils.WriteAllBytes(storagePath, data);
			}
		}

		public void SetAsync(string key, byte[] data, Action<string, byte[]> onDone = null)
		{
			Action<object> fn = x => {
				lock (string.Intern(key)) {
					this.Set(key, data);
					var fw = ApplicationManager.Get<ApplicationFramework>();
				    fw.Dispatcher.MainThreadExecute(()=>{
						Helpers.Dispatch(onDone, key, data);
					});
				}
			};

			this.AddTask(fn);
		}

		public void RemoveAsync(string key, Action<string> onDone)
		{
			Action<object> fn = x =>  {
				lock (string.Intern(key)) {
					var storagePath = this.GetFileCachePath(key);
					IOUtils.DeleteFile(storagePath);
					var fw = ApplicationManager.Get<ApplicationFramework>();
					fw.Dispatcher.MainThreadExecute(()=>{
						Helpers.Dispatch(onDone, key);
					});
				}
			};

			this.AddTask(fn);
		}

		private void AddTask(Action<object> cb)
		{ 
			// Wraps the callback as a parameterless Action, so it fits the worker's Delegate
			// signature with an empty argument array.
			Delegate task = (Action) (() => 
				{
					cb(null);
				});

			WorkerFactory.Enqueue("BinaryCacheWorker", task, new object[0]);
		}

		public void ClearAsync(System.Action onDone = null)
		{
			var fn = new Action<object>((x) => {
					var files = IOUtils.GetFilesRecursive(CACHE_STORAGE_PATH, "*");
					foreach(var filePath in files) {
						// Locks on the file name without the extension, which is the bare key,
						// so this lock object matches the one Get, Set and Remove use.
						var fileName = Path.GetFileNameWithoutExtension(filePath);

						lock (string.Intern(fileName)) {
							// GetFileCachePath appends the extension back, so this path is the
							// file that was just listed.
							var storagePath = this.GetFileCachePath(fileName);
							File.Delete(storagePath);
						}
					}

					var fw = ApplicationManager.Get<ApplicationFramework>();
					// The callback is posted after all listed files are deleted.
					fw.Dispatcher.MainThreadExecute(onDone);
				});

			this.AddTask(fn);
		}
	}
}
