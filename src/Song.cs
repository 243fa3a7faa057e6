/// <summary>
/// A song as get_music lists it; Cache is the app's own: how much of its file is in the cache,
/// from 0 to 1.
/// </summary>
public class Song
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Path { get; set; }
    public int CategoryId { get; set; }
    public float Cache { get; set; }
}
