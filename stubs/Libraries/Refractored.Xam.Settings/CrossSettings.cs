// Stands in for Xam.Plugins.Settings (Refractored.Xam.Settings, .Abstractions): values kept in settings.json in the app's storage.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refractored.Xam.Settings.Abstractions;

namespace Refractored.Xam.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Refractored.Xam.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        /// <summary>One JSON object in "settings.json" of the Personal folder (looked up on every call).</summary>
        sealed class FileSettings : ISettings
        {
            static readonly object gate = new object();

            static string FilePath
            {
                get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json"); }
            }

            static JObject Load(string path)
            {
                if (!File.Exists(path))
                    return new JObject();
                using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                    return JObject.Load(reader);
            }

            public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
            {
                lock (gate)
                {
                    var token = Load(FilePath)[key];
                    return token == null ? defaultValue : token.ToObject<T>();
                }
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                lock (gate)
                {
                    var path = FilePath;
                    var all = Load(path);
                    // A null value removes the key, so a later read gives the default.
                    if (value == null)
                        all.Remove(key);
                    else
                        all[key] = JToken.FromObject(value);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var temp = path + ".tmp";
                    File.WriteAllText(temp, all.ToString(Formatting.Indented));
                    File.Move(temp, path, true);
                    // Always true here, while the settings plugin returns whether the stored value
                    // changed.
                    return true;
                }
            }
        }
    }
}
