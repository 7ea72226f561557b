/*
 * Keeps one persistent set of read scenario keys for the whole game and stores it as JSON in
 * PlayerPrefs. After the first scene loads, Bootstrap creates a DontDestroyOnLoad object unless a
 * scene-attached instance has already set Instance. AddComponent runs Awake at once, so Load has
 * finished before Bootstrap assigns Instance. MarkRead saves immediately, except between
 * BeginBatch and EndBatch, where the write is deferred through _dirty. Key matching is ordinal and
 * case-sensitive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TS.ReadHistory
{
    public sealed class GlobalReadHistory : MonoBehaviour
    {
        public static GlobalReadHistory Instance { get; private set; }

        /// <summary>
        /// Renaming this key leaves earlier saved history unread.
        /// </summary>
        private const string PrefsKey = "Utage.GlobalReadHistory.v1";

        // ---- 既読キー ----
        private HashSet<string> _set = new(System.StringComparer.Ordinal);

        // バッチ制御（保存を遅らせたいとき用）
        private bool _batchMode = false;
        /// <summary>
        /// Set when a save was skipped in batch mode, and cleared only by a successful write.
        /// </summary>
        private bool _dirty = false;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            if (Instance != null) {
                Debug.Log("[ReadHistory] Bootstrap: Instance already exists (scene-attached)");
                return;
            }
            var go = new GameObject("GlobalReadHistory");
            DontDestroyOnLoad(go);
            Instance = go.AddComponent<GlobalReadHistory>();
            Debug.Log("[ReadHistory] Bootstrap: created GlobalReadHistory (runtime)");
        }


        private void Awake()
        {
            // A second copy destroys its whole GameObject and returns before Load, so the live set
            // is never replaced.
            if (Instance != null && Instance != this) 
            {
                Debug.Log("[ReadHistory] Awake: duplicate detected -> destroy this");
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Debug.Log($"[ReadHistory] Awake: GlobalReadHistory ready (scene='{gameObject.scene.name}', path='{gameObject.name}')");
            Load();
        }

        // ---- 永続化 ----
        [System.Serializable] private class SaveDto { public List<string> keys = new List<string>(); }

        private void Load()
        {
            var json = PlayerPrefs.GetString(PrefsKey, "");
            if (string.IsNullOrEmpty(json))
            {
                Debug.Log("[ReadHistory] Load: no data (0 keys)");
                return;
            }

            try
            {
                var dto = JsonUtility.FromJson<SaveDto>(json);
                // Replaces the set wholesale; a null DTO or null list gives an empty set, and
                // duplicate keys collapse.
                _set = new HashSet<string>(dto?.keys ?? new List<string>(), System.StringComparer.Ordinal);
                Debug.Log($"[ReadHistory] Load: {_set.Count} key(s) restored");
            }
            catch (System.Exception e)
            {
                // A parse failure keeps the previous contents, which are empty at startup.
                Debug.LogWarning("[ReadHistory] Load failed: " + e.Message);
            }
        }

        private void Save(bool force = false)
        {
            if (_batchMode && !force) { _dirty = true; Debug.Log("[ReadHistory] Save: deferred (batch mode)"); return; }
            try
            {
                // The keys are copied into a list because JsonUtility serializes List fields but
                // not HashSet.
                var dto = new SaveDto { keys = new List<string>(_set) };
                var json = JsonUtility.ToJson(dto);
                PlayerPrefs.SetString(PrefsKey, json);
                PlayerPrefs.Save();
                _dirty = false;
                Debug.Log($"[ReadHistory] Save: {_set.Count} key(s) written (force={force})");
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ReadHistory] Save failed: " + e.Message);
            }
        }

        public void BeginBatch()
        {
            _batchMode = true;
            Debug.Log("[ReadHistory] BeginBatch");
        }

        public void EndBatch()
        {
            _batchMode = false;
            Debug.Log("[ReadHistory] EndBatch");
            // Writes only if something was deferred; an empty batch touches nothing.
            if (_dirty) Save(force: true);
        }

        public bool IsRead(string key)
        {
            var hit = !string.IsNullOrEmpty(key) && _set.Contains(key);
            Debug.Log($"[ReadHistory] IsRead('{key}') -> {hit}");
            return hit;
        }

        public void MarkRead(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                Debug.LogWarning("[ReadHistory] MarkRead ignored: empty key");
                return;
            }
            // Add returns false for a key that is already present, so repeated marks do not
            // rewrite PlayerPrefs.
            if (_set.Add(key))
            {
                Debug.Log($"[ReadHistory] Marked: {key}");
                Save(force: false);
            }
            else
            {
                Debug.Log($"[ReadHistory] MarkRead: already exists -> {key}");
            }
        }

        public void ClearAll()
        {
            _set.Clear();
            // The save is forced so that clearing persists even during a batch.
            Save(force: true);
            Debug.Log("[ReadHistory] Cleared all");
        }

        /// <summary>
        /// Returns the live set, not a copy, so a MarkRead or ClearAll during enumeration throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<string> Enumerate() => _set;
    }
}
