using UnityEngine;

/// <summary>
/// A folder of assets, either under Resources (LocalResources) or in a downloaded bundle (WebResources).
/// </summary>
public abstract class CHResources
{
    public abstract T[] LoadAll<T>() where T : Object;

    public abstract T[] LoadAll<T>(string dirname) where T : Object;

    public abstract T GetObject<T>(string objectName) where T : Object;

    public abstract T GetObject<T>() where T : Object;

    public abstract Texture GetTexture(string textureName);

    public abstract Texture2D GetTexture2D(string textureName);

    public abstract GameObject TryGetGameObject(string objectName);

    public abstract GameObject TryGetGameObject();
}
