/*
 * Keeps named settings for one profile id in a single JSON file under Folder, laid out as
 * {"Groups": {group: {"Names": [...], "Current": index}}, "Data": {typeName: {name: value}}}.
 * Every public method reads the whole file again through Load, and any method that changes it
 * writes the whole file back through Save, so only the path is held between calls. GroupList,
 * DataOf and Child create any missing object on the way down, so a missing file or group reads as
 * empty. Export and Import work on a separate file and never touch this store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuavaLor
{
    //  命名設定檔: 每個 profile id 一個 JSON 檔, 內含各組 ("Fans", "Leds", "OC", "OC4AMD") 的名稱清單與各名稱的資料
    public class Profile
    {
        // 每位使用者的設定檔資料夾
        public static string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuavaLor", "Profiles");

        // 各組存放的資料類型 (Set/Get 以資料類型與名稱為鍵)
        private static readonly Dictionary<string, string> GroupData = new Dictionary<string, string>
        {
            { "Fans", "FanSetting[]" }, { "Leds", "LedCfg[]" }, { "OC", "OcSetting" }, { "OC4AMD", "OcSetting" }
        };

        private readonly string sPath;

        public Profile(string profileId)
        {
            // The profile id becomes the file name, e.g. id "2" gives Folder\2.json.
            sPath = Path.Combine(Folder, profileId + ".json");
        }

        // 取得清單與目前選取; 清單為空時建立一個預設名稱
        public void List(ref List<string> names, ref int current, string group)
        {
            JObject store = Load();
            JObject list = GroupList(store, group);
            names = list["Names"].ToObject<List<string>>();
            current = (int)list["Current"];
            // An empty group gets one default name, which is written back at once, so callers
            // always receive at least one name.
            if (names.Count == 0)
            {
                names.Add(NewProfileName(group));
                current = 0;
                UpdateList(names, current, group);
            }
            // An out-of-range selection is reset to 0 in the result only; the stored Current is
            // not rewritten here.
            if (current < 0 || current >= names.Count)
                current = 0;
        }

        public bool Get<T>(ref T data, string name)
        {
            // Data is keyed by the runtime type's name, e.g. "FanSetting[]" for T = FanSetting[],
            // the same strings GroupData lists for Remove and Rename; a missing type or name
            // returns false and leaves data unchanged.
            JToken value = Load()["Data"]?[typeof(T).Name]?[name];
            if (value == null)
                return false;
            data = value.ToObject<T>();
            return true;
        }

        public void Set<T>(T data, string name)
        {
            JObject store = Load();
            // An entry already stored under this name is replaced.
            DataOf(store, typeof(T).Name)[name] = JToken.FromObject(data);
            Save(store);
        }

        // 保存清單順序與目前選取
        public void UpdateList(List<string> names, int current, string group)
        {
            JObject store = Load();
            JObject list = GroupList(store, group);
            list["Names"] = new JArray(names.ToArray());
            list["Current"] = current;
            Save(store);
        }

        public void Remove(string name, string group)
        {
            JObject store = Load();
            JObject list = GroupList(store, group);
            List<string> names = list["Names"].ToObject<List<string>>();
            int current = (int)list["Current"];
            int index = names.IndexOf(name);
            if (index >= 0)
            {
                names.RemoveAt(index);
                // Keeps the selection on the same entry where possible, e.g. names [A, B, C] with
                // current 2: removing A gives 1, still C; removing C gives 1 because 2 is now past
                // the end.
                if (index < current || current >= names.Count)
                    current = Math.Max(current - 1, 0);
                list["Names"] = new JArray(names.ToArray());
                list["Current"] = current;
            }
            // Data is removed even when the name was not in the list. OC and OC4AMD both map to
            // "OcSetting", so one name in both groups shares one data entry. An unknown group
            // throws KeyNotFoundException.
            DataOf(store, GroupData[group]).Remove(name);
            Save(store);
        }

        public void Rename(string oldName, string group, string newName)
        {
            JObject store = Load();
            JObject list = GroupList(store, group);
            List<string> names = list["Names"].ToObject<List<string>>();
            int index = names.IndexOf(oldName);
            if (index >= 0)
            {
                // newName is not checked against the list, and any data already under newName is
                // replaced below.
                names[index] = newName;
                list["Names"] = new JArray(names.ToArray());
            }
            JObject data = DataOf(store, GroupData[group]);
            JToken value = data[oldName];
            if (value != null)
            {
                data.Remove(oldName);
                data[newName] = value;
            }
            Save(store);
        }

        // 組內未使用的最小 "Profile N"
        public string NewProfileName(string group)
        {
            // Picks the lowest free number, e.g. [Profile 1, Profile 3] gives "Profile 2"; nothing
            // is saved.
            List<string> names = GroupList(Load(), group)["Names"].ToObject<List<string>>();
            int n = 1;
            while (names.Contains("Profile " + n))
                n++;
            return "Profile " + n;
        }

        public static void Export<T>(T data, string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public static void Import<T>(ref T data, string path)
        {
            data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        private JObject Load()
        {
            // A missing file reads as an empty store, so the first Save creates it.
            if (!File.Exists(sPath))
                return new JObject();
            return JObject.Parse(File.ReadAllText(sPath));
        }

        private void Save(JObject store)
        {
            // Creates the Profiles folder on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, store.ToString());
        }

        private static JObject GroupList(JObject store, string group)
        {
            JObject groups = Child(store, "Groups");
            if (groups[group] == null)
                groups[group] = new JObject { { "Names", new JArray() }, { "Current", 0 } };
            return (JObject)groups[group];
        }

        private static JObject DataOf(JObject store, string type)
        {
            return Child(Child(store, "Data"), type);
        }

        private static JObject Child(JObject parent, string key)
        {
            if (parent[key] == null)
                parent[key] = new JObject();
            return (JObject)parent[key];
        }
    }
}
