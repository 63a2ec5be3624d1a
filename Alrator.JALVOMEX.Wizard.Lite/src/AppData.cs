/*
 * Keeps one lazily created instance holding a map of recent project files, path to display name,
 * newest first. It loads the map from a JSON file in the working directory and rewrites that file
 * after each addition.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Alrator.JALVOMEX.Wizard.Lite
{
    public class AppData
    {
        private AppData() 
        {
            _data = File.Exists(DataFileName) 
                ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(DataFileName)) 
                : new Data() { RecentlyFiles = new Dictionary<string, string>() };
        }

        public static AppData GetInstance()
        {
            return _instance ??= new AppData();
        }

        public void AddRecentlyFile(string name, string path)
        {
            // Trimming happens before the insert, so six entries drop one and end at six again.
            // Five or fewer are left alone.
            if (_data.RecentlyFiles.Count > 5)
            {
                _data.RecentlyFiles.Remove(_data.RecentlyFiles.Keys.Last());
            }

            // The new path goes first, and any older entry for the same path is skipped below.
            // Re-adding a path therefore moves it to the front instead of failing on a duplicate
            // key.
            Dictionary<string, string> dict = new() { { path, name } };

            foreach (KeyValuePair<string, string> kvp in _data.RecentlyFiles)
            {
                if (kvp.Key != path)
                {
                    dict.Add(kvp.Key, kvp.Value);
                }
            }

            _data.RecentlyFiles = dict;
            Update();
        }

        public IDictionary<string, string> GetRecentlyFiles()
        {
            return _data.RecentlyFiles;
        }

        private void Update()
        {
            string json = JsonConvert.SerializeObject(_data);
            File.WriteAllText(DataFileName, json);
        }
        
        private readonly Data _data;
        
        private const string DataFileName = "app_data.json";
        private static AppData? _instance;
    }
}
