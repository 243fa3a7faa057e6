/// <summary>
/// Where TextureLoader puts a texture in its queue: at the end, next after the one loading, or
/// in place of the one loading.
/// </summary>
public enum Priority
{
    Normal,
    High,
    Aborted
}
