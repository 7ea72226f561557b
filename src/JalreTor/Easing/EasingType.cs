namespace JalreTor.Easing
{
    /// <summary>
    /// The curve an easing follows from 0 to 1. Linear is what an easing uses until SetEasing
    /// names another.
    /// </summary>
    public enum EasingType
    {
        Linear,
        SineIn,
        SineOut,
        SineInOut,
    }
}
