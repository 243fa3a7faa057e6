/*
 * Stores objects in files under the persistent data path as JSON encrypted with XXTEA under the
 * static Key. The given name is MD5-hashed into the file name in all three methods, so they find
 * the same file. Key has to be set before any call.
 */
using UnityEngine;

public class StorageHelper
{
    public static string Key;

    /// <summary>
    /// A missing or empty file gives new T() (default(T) for value types). A file that fails to
    /// decrypt or parse is deleted and treated the same way.
    /// </summary>
    public static T Read<T>(string fileName) where T : new()
    {
        string hashedName = Md5Hash.GetMd5Hash(fileName);
        string content = string.Empty;
        if (System.IO.File.Exists(CHPath.PersistentDataFilePath + hashedName))
        {
            content = System.IO.File.ReadAllText(CHPath.PersistentDataFilePath + hashedName);
        }
        if (!string.IsNullOrEmpty(content))
        {
            try
            {
                return LitJson.JsonMapper.ToObject<T>(XXTEA.NetDecrypt(content, Key));
            }
            catch
            {
                SDKEvents.ErrorHandle(-1, "对象转换出错，执行清理操作！");
                Delete(fileName);
                return default(T) != null ? default(T) : new T();
            }
        }
        return default(T) != null ? default(T) : new T();
    }

    public static void Save(object obj, string fileName)
    {
        fileName = Md5Hash.GetMd5Hash(fileName);
        string content = XXTEA.NetEncrypt(LitJson.JsonMapper.ToJson(obj), Key);
        System.IO.File.WriteAllText(CHPath.PersistentDataFilePath + fileName, content);
    }

    public static void Delete(string fileName)
    {
        fileName = Md5Hash.GetMd5Hash(fileName);
        System.IO.File.Delete(CHPath.PersistentDataFilePath + fileName);
    }
}
