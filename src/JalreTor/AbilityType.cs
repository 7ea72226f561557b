namespace JalreTor
{
    /// <summary>
    /// The kind of an ability. The values are set by number in the ability and character assets.
    /// </summary>
    public enum AbilityType
    {
    }
}
