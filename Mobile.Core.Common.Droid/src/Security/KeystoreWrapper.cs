/*
 * Keeps small secrets as raw secret-key entries in a Java KeyStore that is saved to a private app
 * file, so the values survive restarts. The constructor loads the store or creates it. Store and
 * Remove change the in-memory store under a write lock, and Commit then rewrites the whole file.
 * Retrieve reads under a read lock. Each value is held as the UTF-8 bytes of the item's ToSecData
 * string, and Retrieve rebuilds it through FromSecData on a fresh T, while the Async methods just
 * run the synchronous ones on the thread pool.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;
using Mobile.Core.DL;

#pragma warning disable
namespace Mobile.Core.Common.Droid.Security
{
	/// <summary>
	///     Implmentation of Secure Store for Keystore based OS
	///     i.e. Android
	/// </summary>
	public class KeystoreWrapper : ISecureStore
	{
		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="T:Mobile.Core.Common.Droid.Security.KeystoreWrapper" /> class.
		/// </summary>
		/// <param name="ctx">
		///     An Android <see cref="T:Android.Content.Context" /> for the current
		///     application or <see cref="T:Android.App.Activity" />
		/// </param>
		public KeystoreWrapper(Context ctx)
		{
			// Held weakly so the wrapper doesn't keep an Activity alive; once the Context is
			// collected, Commit stops saving to disk.
			Context = new WeakReference<Context>(ctx);
			KSInstance = KeyStore.GetInstance(KeyStore.DefaultType);

			_padlock.EnterWriteLock();

			try
			{
				//Open existing keystore on flash
				using (Stream inFile = ctx.OpenFileInput(StoreName))
				{
					KSInstance.Load(inFile, Password);
				}
			}
			catch (Java.IO.FileNotFoundException)
			{
				// A missing or empty file falls back to an empty in-memory store.
				KSInstance.Load(null, Password);
			}
			catch (Java.IO.EOFException)
			{
				KSInstance.Load(null, Password);
			}
			finally
			{
				// Runs after a successful load too, writing the store back so the file exists for
				// later instances.
				Commit();
				_padlock.ExitWriteLock();
			}
		}

		/// <summary>
		///     Store item in secure storage
		/// </summary>
		/// <param name="alias">
		///     String alias to access item
		/// </param>
		/// <param name="item">
		///     Data to store
		/// </param>
		/// <returns>
		///     True if item saved successfully
		/// </returns>
		public bool Store(string alias, ISecureData item)
		{
			var success = true;
			_padlock.EnterWriteLock();

			try
			{
				// An empty ToSecData string gives zero key bytes, which SecretKeySpec rejects, so
				// Store then returns false.
				var sKey = new SecretKeySpec(Encoding.UTF8.GetBytes(item.ToSecData()), "RAW");
				var ske = new KeyStore.SecretKeyEntry(sKey);

				KSInstance.SetEntry(alias, ske, protParam);

				Commit();
			}
			catch
			{
				// Any failure, from serialising the item to writing the file, is reported as false
				// instead of being thrown.
				success = false;
			}
			finally
			{
				_padlock.ExitWriteLock();
			}

			return success;
		}

		public async Task<bool> StoreAsync(string key, ISecureData item)
		{
			return await Task.Run(() => { return Store(key, item); });
		}

		public async Task<T> RetrieveAsync<T>(string key) where T : ISecureData, new()
		{
			return await Task.Run(() => { return Retrieve<T>(key); });
		}

		public T Retrieve<T>(string key) where T : ISecureData, new()
		{
			T retData = default(T);
			var removeEntry = false;
			_padlock.EnterReadLock();

			try
			{
				if (KSInstance.ContainsAlias(key))
				{
					// If the alias holds another entry type, the cast yields null and the property
					// access throws, which the catch below treats as a bad entry.
					var sKey = (KSInstance.GetEntry(key, protParam) as KeyStore.SecretKeyEntry).SecretKey;

					if (sKey != null)
					{
						retData = new T();
						byte[] dataBytes = sKey.GetEncoded();
						var valStr = Encoding.UTF8.GetString(dataBytes);

						retData.FromSecData(valStr);
					}
				}
			}
			catch (Exception)
			{
				// Any failure to read or parse marks the entry for deletion, so a corrupt value is
				// dropped instead of failing on every later read.
				removeEntry = true;
			}
			finally
			{
				_padlock.ExitReadLock();
			}

			// Remove needs the write lock, and ReaderWriterLockSlim can't grant it while this
			// thread still holds the read lock, so the deletion waits until after ExitReadLock.
			if (removeEntry)
			{
				Remove(key);
			}

			return retData;
		}

		public bool Remove(string key)
		{
			_padlock.EnterWriteLock();

			try
			{
				// Nothing is caught here: errors from deleting or saving reach the caller, so true
				// is the only value returned.
				KSInstance.DeleteEntry(key);
				Commit();
				return true;
			}
			finally
			{
				_padlock.ExitWriteLock();
			}
		}

		public async Task<bool> RemoveAsync(string key)
		{
			return await Task.Run(() => { return Remove(key); });
		}


		private readonly static char[] Password = "KEYSTORE_PASSWORD_PLACEHOLDER".ToCharArray();
		
		/// <summary>
		/// Every entry is protected with the same password that guards the file.
		/// </summary>
		private Java.Security.KeyStore.IProtectionParameter protParam = new Java.Security.KeyStore.PasswordProtection(Password);
		/// <summary>
		///     The KEY Store. <see href="http://developer.android.com/guide/topics/security/cryptography.html" />
		/// </summary>
		private readonly KeyStore KSInstance;

		private readonly WeakReference<Context> Context;
		/// <summary>
		/// Static so that all instances serialise their writes to the one shared file name.
		/// </summary>
		private static readonly object fileLock = new object();
		private const string StoreName = "PELLERIX.Securestore";

		
		/// <summary>
		/// Guards KSInstance, letting readers share it while writers hold it alone; Commit always
		/// runs inside the write lock.
		/// </summary>
		private readonly ReaderWriterLockSlim _padlock = new ReaderWriterLockSlim();

		private void Commit()
		{
			{
				// If the Context was collected, changes stay in memory only and are gone once the
				// process ends.
				Context? ctx = null;

				// The context has been collected, can't use.
				if (!Context.TryGetTarget(out ctx))
					return;

				lock (fileLock)
				{
					// Private mode replaces the file's contents, so each commit writes the full
					// store.
					using (Stream file = ctx.OpenFileOutput(StoreName, FileCreationMode.Private))
					{
						KSInstance.Store(file, Password);
					}
				}
			}
		}
	}
}
