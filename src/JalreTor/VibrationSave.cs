using JalreTor.Save;
using UnityEngine;

namespace JalreTor
{
    public class VibrationSave : ISave
    {
        [SerializeField] private bool isVibrationEnabled = true;

        public bool IsVibrationEnabled { get => isVibrationEnabled; set => isVibrationEnabled = value; }

        /// <summary>
        /// Nothing to prepare, because the setting lives only in the serialized field.
        /// </summary>
        public void Flush() { }
    }
}
