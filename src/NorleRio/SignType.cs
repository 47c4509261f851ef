namespace NorleRio
{
    /// <summary>
    /// A scrolling message moves line 1 across the sign; a rolling message shows three lines.
    /// </summary>
    public enum SignType
    {
        Scrolling,
        Rolling
    }
}
