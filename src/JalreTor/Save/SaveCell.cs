/*
 * Stores one save object under an integer key, and only the key and its JSON text are serialized.
 * Flush lets the object sync first and then rewrites the text, while Reconstruct rebuilds the
 * object from that text as a chosen type.
 */
using UnityEngine;

namespace JalreTor.Save
{
    [System.Serializable]
    public class SaveCell
    {
        [SerializeField] private int hash;
        [SerializeField] private string json;

        [System.NonSerialized] private ISave save;

        public int Hash => hash;
        public bool IsReassembled { get; set; }
        public ISave Save => save;

        public SaveCell(int hash, ISave save)
        {
            this.hash = hash;
            this.save = save;
            IsReassembled = true;
        }

        public void SetSave(ISave save) => this.save = save;

        public void Flush()
        {
            if (save != null)
            {
                save.Flush();
            }

            // This is skipped for a cell not fetched since loading, whose object is absent, so the
            // text it was loaded with survives.
            if (IsReassembled) {
                json = JsonUtility.ToJson(save);
            }
        }

        public void Reconstruct<T>() where T: ISave
        {
            save = JsonUtility.FromJson<T>(json);
            IsReassembled = true;
        }
    }
}
