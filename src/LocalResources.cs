/*
 * Resolves every request to a Resources path: the folder, then "/" and the name when one is given,
 * else the folder itself as a single asset. The texture getters log a miss and return null.
 * TryGetGameObject returns Resources.Load's result without logging, so a miss there shows only as
 * null.
 */
using UnityEngine;

/// <summary>
/// A folder under Resources; a missing asset is logged as WebResources logs it.
/// </summary>
public class LocalResources : CHResources
{
    string folder;

    public LocalResources(string folder)
    {
        this.folder = folder;
    }

    public override T[] LoadAll<T>()
    {
        return Resources.LoadAll<T>(folder);
    }

    public override T[] LoadAll<T>(string dirname)
    {
        // Loads every asset of type T in that subfolder; with no match Resources.LoadAll gives an
        // empty array.
        return Resources.LoadAll<T>(folder + "/" + dirname);
    }

    public override T GetObject<T>(string objectName)
    {
        // For example, new LocalResources("Interface/Menu").GetObject<AudioClip>("BGM") loads
        // "Interface/Menu/BGM".
        T asset = Resources.Load<T>(folder + "/" + objectName);
        // The test uses UnityEngine.Object's bool conversion, which is false for a null or
        // destroyed asset.
        if (asset)
        {
            return asset;
        }
        Debug.LogError("[" + folder + "/" + objectName + "] Non Exist");
        return new Object() as T;
    }

    public override T GetObject<T>()
    {
        T asset = Resources.Load<T>(folder);
        if (asset)
        {
            return asset;
        }
        Debug.LogError("[" + folder + "] Non Exist");
        return new Object() as T;
    }

    public override Texture GetTexture(string textureName)
    {
        Texture asset = Resources.Load<Texture>(folder + "/" + textureName);
        if (asset)
        {
            return asset;
        }
        Debug.LogError("[" + folder + "/" + textureName + "] Non Exist");
        return null;
    }

    public override Texture2D GetTexture2D(string textureName)
    {
        Texture2D asset = Resources.Load<Texture2D>(folder + "/" + textureName);
        if (asset)
        {
            return asset;
        }
        Debug.LogError("[" + folder + "/" + textureName + "] Non Exist");
        return null;
    }

    public override GameObject TryGetGameObject(string objectName)
    {
        return Resources.Load<GameObject>(folder + "/" + objectName);
    }

    public override GameObject TryGetGameObject()
    {
        return Resources.Load<GameObject>(folder);
    }
}
