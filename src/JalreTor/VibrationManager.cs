using JalreTor.Save;

namespace JalreTor
{
    /// <summary>
    /// The vibration setting, kept in the save and written as soon as it changes.
    /// </summary>
    public class VibrationManager
    {
        private readonly SaveManager saveManager;
        private readonly VibrationSave save;

        public VibrationManager(SaveManager saveManager)
        {
            this.saveManager = saveManager;
            save = saveManager.GetSave<VibrationSave>("Vibration");
        }

        public bool IsVibrationEnabled
        {
            get => save.IsVibrationEnabled;
            set
            {
                save.IsVibrationEnabled = value;
                saveManager.Save(false);
            }
        }
    }
}
