namespace SyvoVex.Views.Utilities
{
    /// <summary>
    /// Where the current cell moves after an edit; None leaves it where it is.
    /// </summary>
    public enum Direction
    {
        None,
        Left,
        Right,
        Bottom
    }
}
