/// <summary>
/// A block of the block game: a picture (Null) or a bomb.
/// </summary>
public enum PieceType
{
    Null,
    Bomb
}
