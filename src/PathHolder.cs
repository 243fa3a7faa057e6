using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept in a chapter bundle as "ElementDatabase": the bundle's root folder and the paths of its assets.
/// </summary>
public class PathHolder : ScriptableObject
{
    public string holderName;
    public List<string> pathContent;
}
