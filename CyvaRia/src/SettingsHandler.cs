/*
 * Keeps one settings object of type T persisted as XML in a file whose path is fixed at
 * construction. The constructor resolves the path, creates its directory and loads at once;
 * Settings hands out the live object, so callers change it in place and then call Save.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CyvaRia {
    public class SettingsHandler<T> where T : class, new() {
        private readonly string path;
        private T settings;

        public T Settings => settings;

        public SettingsHandler(string filePath = null, bool fileMustExist = false) {
            if(string.IsNullOrEmpty(filePath)) {
                path = Misc.GetUserPath("ini");
            }
            else if(filePath.IndexOf(Path.DirectorySeparatorChar) == -1) {
                path = Path.Combine(Misc.UserDirectory, filePath);
            }
            else {
                path = filePath;
            }

            var dir = Path.GetDirectoryName(path);
            if(string.IsNullOrEmpty(dir)) {
                throw new ArgumentException($"Invalid path: {path}");
            }

            if(!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            Load(fileMustExist);
        }

        public void Load(bool fileMustExist = false) {
            if(File.Exists(path)) {
                var ser = new XmlSerializer(typeof(T));
                using(var streamer = new FileStream(path, FileMode.Open)) {
                    settings = (T) ser.Deserialize(streamer);
                }
            }
            else if(fileMustExist) {
                throw new FileNotFoundException($"{path} not found");
            }
            else {
                // A missing file without fileMustExist starts from fresh default settings, which
                // are not written until Save.
                settings = new T();
            }
        }

        public void Save() {
            var ser = new XmlSerializer(typeof(T));
            using(var streamer = new FileStream(path, FileMode.Create)) {
                ser.Serialize(streamer, settings);
            }
        }
    }
}
