public partial class UVScroller1
{
    /// <summary>
    /// A plain public float with no initializer, so it starts at 0.
    /// </summary>
    public float scrollSpeed;
}
