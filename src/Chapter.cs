/// <summary>
/// One chapter of a menu as get_info lists it; Cache, Loading and Selected are the app's own.
/// </summary>
public class Chapter
{
    public int Id { get; set; }
    public string Thumb { get; set; }
    public string Path { get; set; }
    public bool Locked { get; set; }
    public bool Cache { get; set; }
    public bool Loading { get; set; }
    public bool Selected { get; set; }
}
