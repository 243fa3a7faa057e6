using System.Text;

/// <summary>
/// Hashes names into file names: the MD5 of the UTF-8 text as lowercase hex.
/// </summary>
public class Md5Hash
{
    public static string GetMd5Hash(string input)
    {
        byte[] data = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
            builder.Append(data[i].ToString("x2"));
        }
        return builder.ToString();
    }
}
