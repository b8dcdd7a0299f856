namespace ZalraDor
{
    /// <summary>
    /// The palette colour chosen for a board piece. Pieces have no palette colour chosen yet.
    /// </summary>
    public enum CuratedColour
    {
        None = 0,
    }
}
