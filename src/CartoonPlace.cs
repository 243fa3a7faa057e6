/// <summary>
/// Where the mascot stands: beside the normal showcase or beside the enlarged one.
/// </summary>
public enum CartoonPlace
{
    SmallCase,
    LargeCase
}
