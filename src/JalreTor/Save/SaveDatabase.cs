/*
 * Keeps save cells in a serialized array and works on a list copy of them at run time. Init must
 * run after loading and before any other call: it marks each cell as not rebuilt and builds the
 * list. GetSave finds a cell by key and rebuilds its object as the requested type on first access,
 * or appends a new cell for an unknown key. Flush copies the list back to the array and refreshes
 * each cell's text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Save
{
    [Serializable]
    public class SaveDatabase
    {
        [SerializeField] public string versionId;
        [SerializeField] private SaveCell[] saveCells;

        private List<SaveCell> saveCellsList;

        public void Init()
        {
            if (saveCells == null) {
                saveCells = new SaveCell[0];
            }

            foreach (var saveCell in saveCells) {
                saveCell.IsReassembled = false;
            }

            saveCellsList = new List<SaveCell>(saveCells);
        }

        public void Flush()
        {
            saveCells = saveCellsList.ToArray();
            for (int i = 0; i < saveCellsList.Count; i++)
            {
                saveCellsList[i].Flush();
            }
        }

        public T GetSave<T>(int hash) where T : ISave, new()
        {
            foreach (var saveCell in saveCellsList) {
                if (saveCell.Hash == hash) {
                    if (!saveCell.IsReassembled) {
                        saveCell.Reconstruct<T>();
                    }

                    var result = (T)saveCell.Save;
                    // When the cell still holds no object, a default instance is attached so the
                    // caller and later flushes share it.
                    if (result == null) {
                        result = new T();
                        saveCell.SetSave(result);
                    }
                    return result;
                }
            }

            var newSaveCell = new SaveCell(hash, new T());
            saveCellsList.Add(newSaveCell);
            return (T)newSaveCell.Save;
        }

        public T GetSave<T>(string uniqueName) where T : ISave, new() => GetSave<T>(uniqueName.GetHashCode());
    }
}
