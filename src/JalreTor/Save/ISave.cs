namespace JalreTor.Save
{
    /// <summary>
    /// One slot of the save database. Flush runs right before the slot is written as JSON, so a
    /// save can move its working data into its serialized fields.
    /// </summary>
    public interface ISave
    {
        void Flush();
    }
}
