/*
 * Remembers, for each login, the name last used to join a meeting, in a JSON list under the
 * application path. Logins are not stored as given: each is salted and MD5-hashed, and the hash is
 * the lookup key. GetName and SetName both load the file while the in-memory list is empty.
 * SetName rewrites the whole file only when an entry is added or its name changes.
 */
using SydaTia.Models.Request;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SydaTia
{
    class NamesForJoinMeeting
    {
        private const string Salt = "YOUR_SALT";
        private const string ProfileName = "NamesToJoinMeeting.json";

        class NameItem
        {
            public string Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Cache shared by all callers. An empty list triggers a reload, so with a missing or empty
        /// file InitFromFile runs on every call until an entry is added.
        /// </summary>
        static List<NameItem> nameItems = new List<NameItem>();

        public static string GetName(string loginName)
        {
            if (!nameItems.Any())
                InitFromFile();

            if (string.IsNullOrEmpty(loginName))
                return string.Empty;

            // Uses the same salt and hash as SetName, so lookups match the keys that were saved.
            var hashedLoginName = BaseTokenDataModel.MD5Hash(loginName + Salt);
            var indexOfResult = nameItems.FindIndex(p => p.Id == hashedLoginName);
            if (indexOfResult == -1)
                return string.Empty;

            return nameItems[indexOfResult].Name;
        }

        public static void SetName(string loginName, string nameToJoinMeeting)
        {
            if (!nameItems.Any())
                InitFromFile();

            if (string.IsNullOrEmpty(loginName))
                return;
            var hashedLoginName = BaseTokenDataModel.MD5Hash(loginName + Salt);
            var indexOfResult = nameItems.FindIndex(p => p.Id == hashedLoginName);
            // An unknown hash is appended and saved; a known hash with the same name writes
            // nothing.
            if(indexOfResult==-1)
            {
                nameItems.Add(new NameItem() { Id = hashedLoginName, Name = nameToJoinMeeting });
                SaveToFile();
            }
            else
            {
                if (nameItems[indexOfResult].Name != nameToJoinMeeting)
                {
                    nameItems[indexOfResult].Name = nameToJoinMeeting;
                    SaveToFile();
                }
            }

        }

        static void InitFromFile()
        {
            string profilePath = $"{BrisaLinInitTask.AppPath}\\{ProfileName}";
            if (!File.Exists(profilePath))
                return;

            // A null or empty result keeps the current list instead of replacing it.
            var list = JsonConvert.DeserializeObject<List<NameItem>>(File.ReadAllText(profilePath));
            if (list != null && list.Any())
                nameItems = list;
        }

        static void SaveToFile()
        {
            if (!Directory.Exists(BrisaLinInitTask.AppPath))
            {
                Directory.CreateDirectory(BrisaLinInitTask.AppPath);
            }
            string profilePath = $"{BrisaLinInitTask.AppPath}\\{ProfileName}";
            // Writes the whole list at once as compact JSON without type names, replacing the
            // previous file contents.
            var strToWrite = JsonConvert.SerializeObject(nameItems,
                    new JsonSerializerSettings()
                    {
                        Formatting = Newtonsoft.Json.Formatting.None,
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None
                    });
            File.WriteAllText(profilePath, strToWrite);

        }
    }
}
