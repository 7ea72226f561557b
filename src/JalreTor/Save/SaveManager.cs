using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace JalreTor.Save
{
    /// <summary>
    /// Holds the save database of the data folder. It is loaded when the manager is made, and
    /// every save handed out by GetSave lives in it until the next Save writes the file.
    /// </summary>
    public class SaveManager
    {
        private const string FILE_NAME = "save.json";

        private SaveDatabase database;

        public event Action OnSaveLoaded;
        public static event Action OnSaveFileDeleted;

        private static string SavePath => Path.Combine(Application.persistentDataPath, FILE_NAME);

        public SaveManager()
        {
            Load();
        }

        private void Load()
        {
            database = null;
            if (File.Exists(SavePath))
            {
                database = JsonUtility.FromJson<SaveDatabase>(File.ReadAllText(SavePath));
            }

            // No file or an empty one starts a fresh database.
            if (database == null)
            {
                database = new SaveDatabase();
            }
            database.Init();

            OnSaveLoaded?.Invoke();
        }

        public T GetSave<T>(string uniqueName) where T : ISave, new()
        {
            return database.GetSave<T>(uniqueName);
        }

        /// <summary>
        /// Flushes every save into the database, then writes the file: at once, or on a worker
        /// thread when multithreading is true.
        /// </summary>
        public void Save(bool multithreading)
        {
            database.Flush();
            string json = JsonUtility.ToJson(database);
            string path = SavePath;

            if (multithreading)
            {
                Task.Run(() => File.WriteAllText(path, json));
            }
            else
            {
                File.WriteAllText(path, json);
            }
        }
    }
}
