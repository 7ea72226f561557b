namespace JalreTor
{
    /// <summary>
    /// The kind of an Effect. The values are set by number in the assets that hold effects.
    /// </summary>
    public enum EffectType
    {
    }
}
