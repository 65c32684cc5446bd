/*
 * Writes the settings instance as pretty JSON to SaveSettings.json under the persistent data path.
 * It reads the file back, or gives a fresh default instance when no file exists yet.
 */
using System.IO;
using Core.Entities;
using UnityEngine;

namespace Core
{
    public static class Save
    {
        public static string SettingsPath => Application.persistentDataPath + "/SaveSettings.json";

        public static void Settings()
        {
            string saveJson = JsonUtility.ToJson(SaveSettings.Instance, true);
            File.WriteAllText(SettingsPath, saveJson);
        }

        public static SaveSettings LoadSettings()
        {
            return !File.Exists(SettingsPath) 
                ? new SaveSettings() 
                : JsonUtility.FromJson<SaveSettings>(File.ReadAllText(SettingsPath));
        }
    }
}
