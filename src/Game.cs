/// <summary>
/// A game as get_info lists it: Path is its Resources folder, ClassName the IGame class that runs it.
/// </summary>
public class Game
{
    public string Name { get; set; }
    public string Thumb { get; set; }
    public string Path { get; set; }
    public string ClassName { get; set; }
}
