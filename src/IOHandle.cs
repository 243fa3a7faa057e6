using System.IO;

/// <summary>
/// File helpers for the caches and saved writings; names and extensions are read from paths or URLs.
/// </summary>
public class IOHandle
{
    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }

    public static string GetExtension(string path)
    {
        return Path.GetExtension(path);
    }

    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    public static void Save(byte[] bytes, string path)
    {
        File.WriteAllBytes(path, bytes);
    }

    public static void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }

    public static void Delete(string path)
    {
        File.Delete(path);
    }
}
