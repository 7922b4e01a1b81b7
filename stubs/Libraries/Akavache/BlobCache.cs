// Stands in for Akavache (+ Akavache.Sqlite3): BlobCache.UserAccount kept as JSON files in the app's storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache
    {
        /// <summary>The stored bytes of the key; fails with KeyNotFoundException when it is missing.</summary>
        IObservable<byte[]> Get(string key);

        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);
    }

    public static class BlobCache
    {
        static IBlobCache userAccount;

        public static string ApplicationName { get; set; }

        /// <summary>Kept in the folder "blobcache" of the app's storage (the Personal folder).</summary>
        public static IBlobCache UserAccount
        {
            get { return userAccount ??= new Akavache.Sqlite3.SQLitePersistentBlobCache("blobcache"); }
            set { userAccount = value; }
        }
    }

    public static class JsonSerializationMixin
    {
        public static IObservable<T> GetObject<T>(this IBlobCache This, string key)
        {
            return This.Get(key).Select(bytes => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes)));
        }

        public static IObservable<Unit> InsertObject<T>(this IBlobCache This, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            byte[] bytes;
            try
            {
                bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            }
            catch (Exception e)
            {
                return Observable.Throw<Unit>(e);
            }
            return This.Insert(key, bytes, absoluteExpiration);
        }
    }
}

namespace Akavache.Sqlite3
{
    /// <summary>
    /// One file per key in a folder of the app's storage (the Personal folder, looked up on every
    /// call). The work is done at once; the result is an already completed observable.
    /// </summary>
    public class SQLitePersistentBlobCache : IBlobCache
    {
        static readonly object gate = new object();
        readonly string folderName;

        internal SQLitePersistentBlobCache(string folderName)
        {
            this.folderName = folderName;
        }

        string PathOf(string key)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folderName);
            var name = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(key ?? ""))
            {
                var c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == '-')
                    name.Append(c);
                else
                    name.Append('%').Append(b.ToString("X2"));
            }
            return Path.Combine(folder, name + ".json");
        }

        public IObservable<byte[]> Get(string key)
        {
            try
            {
                var path = PathOf(key);
                lock (gate)
                {
                    if (!File.Exists(path))
                        return Observable.Throw<byte[]>(new KeyNotFoundException("The given key '" + key + "' was not present in the cache."));
                    return Observable.Return(File.ReadAllBytes(path));
                }
            }
            catch (Exception e)
            {
                return Observable.Throw<byte[]>(e);
            }
        }

        /// <summary>
        /// absoluteExpiration is ignored, so an entry stays until it is overwritten. In Akavache,
        /// an entry past its expiration counts as missing and Get fails with KeyNotFoundException.
        /// </summary>
        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            try
            {
                var path = PathOf(key);
                lock (gate)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var temp = path + ".tmp";
                    File.WriteAllBytes(temp, data);
                    File.Move(temp, path, true);
                }
                return Observable.Return(Unit.Default);
            }
            catch (Exception e)
            {
                return Observable.Throw<Unit>(e);
            }
        }
    }
}
