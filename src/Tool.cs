/// <summary>
/// What the handwriting board is doing: drawing, browsing saved writings, or showing the tips.
/// </summary>
public enum Tool
{
    Brush,
    History,
    Tips
}
