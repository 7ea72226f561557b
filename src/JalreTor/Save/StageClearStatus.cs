namespace JalreTor.Save
{
    /// <summary>
    /// How a stage was cleared, as StageSpentMoneySave reads it from the money spent.
    /// </summary>
    public enum StageClearStatus
    {
        NoData,
        CheatClear,
        ZeroCostClear,
        NormalClear,
    }
}
