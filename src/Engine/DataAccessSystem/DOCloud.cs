using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The cloud save of a player: the cloud values kept in a save file under
    /// Application.persistentDataPath, one file per owner id, so that a later run reads what an
    /// earlier one saved. A missing file is a new profile: the read succeeds with no values.
    /// </summary>
    public class DOCloud : DataObject
    {
        public DOCloud(DataAccessManager manager)
            : base(manager, DataAccessPropertyFlags.CloudShared | DataAccessPropertyFlags.CloudAuthored, true, true)
        {
        }

        /// <summary>
        /// The save file of the owner: "CloudSave_&lt;id&gt;.json", with the characters a file name
        /// cannot hold replaced by '_'.
        /// </summary>
        public string FilePath
        {
            get
            {
                string name = Manager.Id ?? "";
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(c, '_');
                }
                return Path.Combine(Application.persistentDataPath, "CloudSave_" + name + ".json");
            }
        }

        protected override bool LoadFromOrigin(Dictionary<string, string> values)
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return true;
            }
            try
            {
                Dictionary<string, string> saved = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                if (saved == null)
                {
                    Debug.LogWarning("DOCloud: " + path + " holds no values.");
                    return false;
                }
                foreach (KeyValuePair<string, string> pair in saved)
                {
                    values[pair.Key] = pair.Value;
                }
                return true;
            }
            catch (IOException e)
            {
                Debug.LogWarning("DOCloud: cannot read " + path + ": " + e.Message);
            }
            catch (JsonException e)
            {
                Debug.LogWarning("DOCloud: " + path + " is not a save file: " + e.Message);
            }
            return false;
        }

        protected override bool SaveToOrigin(Dictionary<string, string> values)
        {
            string path = FilePath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
                return true;
            }
            catch (IOException e)
            {
                Debug.LogWarning("DOCloud: cannot write " + path + ": " + e.Message);
                return false;
            }
        }
    }
}
