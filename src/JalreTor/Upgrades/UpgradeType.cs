namespace JalreTor.Upgrades
{
    /// <summary>
    /// The kind of an upgrade. The values are set by number in the upgrade assets.
    /// </summary>
    public enum UpgradeType
    {
    }
}
