/*
 * Implements XXTEA encryption for UTF-8 strings and byte arrays, with Base64 text for the string
 * forms. The public methods turn the key into UTF-8 bytes and pack data and key into little-endian
 * 32-bit words. They then run the word-level cipher and unpack the result. Encryption appends the
 * plaintext byte length as an extra word before enciphering, and decryption reads it back to trim
 * padding. The decrypt overloads turn any exception into null.
 */
using System;
using System.Text;

public class XXTEA
{
    private const uint DELTA = 0x9E3779B9;

    /// <summary>
    /// The Base64 output encodes ciphertext of 4 * (ceil(len/4) + 1) bytes.
    /// </summary>
    public static string NetEncrypt(string val, string key)
    {
        Encoding encoding = Encoding.UTF8;
        byte[] val_arr = encoding.GetBytes(val);
        byte[] key_arr = encoding.GetBytes(key);

        byte[] val_encrypt = XXTEA.Encrypt(val_arr, key_arr);
        return Convert.ToBase64String(val_encrypt);
    }

    public static byte[] NetEncrypt(byte[] val, string key)
    {
        Encoding encoding = Encoding.UTF8;
        byte[] key_arr = encoding.GetBytes(key);

        byte[] val_encrypt = XXTEA.Encrypt(val, key_arr);
        return val_encrypt;
    }

    public static string NetDecrypt(string val, string key)
    {
        Encoding encoding = Encoding.UTF8;


        string res_val = string.Empty;
        try
        {
            // Bad Base64 throws here and yields null; a null from ToByteArray after a length
            // mismatch makes GetString throw and also yields null.
            byte[] val_res = XXTEA.Decrypt(Convert.FromBase64String(val), encoding.GetBytes(key));
            res_val = encoding.GetString(val_res);
        }
        catch (Exception)
        {

            return null;
        }
        return res_val;
    }

    public static byte[] NetDecrypt(byte[] val, string key)
    {
        Encoding encoding = Encoding.UTF8;
        byte[] key_arr = encoding.GetBytes(key);

        byte[] val_decrypt = null;
        try
        {
            val_decrypt = XXTEA.Decrypt(val, key_arr);
        }
        catch (Exception)
        {
            return null;
        }
        return val_decrypt;
    }


    /// <summary> 
    /// Encrypt data with key. 
    /// </summary> 
    private static byte[] Encrypt(byte[] Data, byte[] Key)
    {

        // Empty input comes back as is, with no length word added.
        if (Data.Length == 0)
        {
            return Data;
        }

        // E.g. 5 plaintext bytes become 2 data words plus a length word holding 5, giving 12 bytes
        // of ciphertext.
        return ToByteArray(Encrypt(ToUInt32Array(Data, true), ToUInt32Array(Key, false)), false);
    }

    /// <summary> 
    /// Decrypt data with key. 
    /// </summary> 
    private static byte[] Decrypt(byte[] Data, byte[] Key)
    {
        if (Data.Length == 0)
        {
            return Data;
        }
        // The ciphertext is unpacked using its trailing length word, which drops the padding
        // bytes.
        return ToByteArray(Decrypt(ToUInt32Array(Data, false), ToUInt32Array(Key, false)), true);
    }

    private static UInt32[] Encrypt(uint[] v, uint[] k)
    {

        int n = v.Length - 1;

        // A single word is returned unchanged; non-empty input plus its length word gives at least
        // two words.
        if (n < 1)
        {
            return v;
        }
        // Keys shorter than 16 bytes are zero-padded to four words; words past the fourth are
        // never read because the index p & 3 ^ e stays within 0 to 3.
        if (k.Length < 4)
        {
            uint[] Key = new uint[4];
            k.CopyTo(Key, 0);
            k = Key;
        }
        uint z = v[n], y = v[0], sum = 0, e;
        int p;
        // Round count is 6 + 52 / word count; e.g. 3 words give 6 + 17 = 23 rounds, and long
        // inputs approach 6.
        int q = 6 + 52 / (n + 1);

        while (q-- > 0)
        {
            sum += XXTEA.DELTA;
            // e picks how key words are mixed in this round, taken from bits 2 and 3 of sum.
            e = sum >> 2 & 3;

            for (p = 0; p < n; p++)
            {
                y = v[p + 1];
                // Each word is mixed with z, the previous word already updated, and y, the next
                // word not yet updated; the step after the loop wraps around and uses v[0] as the
                // neighbour of v[n].
                z = v[p] += (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
            }
            y = v[0];
            z = v[n] += (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
        }

        return v;
    }

    private static uint[] Decrypt(uint[] v, uint[] k)
    {
        int n = v.Length - 1;

        if (n < 1)
        {
            return v;
        }
        if (k.Length < 4)
        {
            uint[] Key = new uint[4];
            k.CopyTo(Key, 0);
            k = Key;
        }
        uint z = v[n], y = v[0], sum, e;
        int p;
        int q = 6 + 52 / (n + 1);
        // Decryption starts from the sum that encryption ended with, q times DELTA truncated to 32
        // bits, and steps it down to zero over q rounds.
        sum = (uint)(q * XXTEA.DELTA);
        while (sum != 0)
        {
            e = sum >> 2 & 3;
            // Undoes the encryption steps in reverse, from the last word down, subtracting the
            // same mix.
            for (p = n; p > 0; p--)
            {
                z = v[p - 1];
                y = v[p] -= (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
            }
            z = v[n];
            y = v[0] -= (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
            sum -= XXTEA.DELTA;
        }

        return v;
    }

    private static uint[] ToUInt32Array(byte[] Data, bool IncludeLength)
    {
        // Word count rounds up, so 5 bytes give 2 words; IncludeLength adds one more word that
        // holds the byte count.
        int n = (((Data.Length & 3) == 0) ? (Data.Length >> 2) : ((Data.Length >> 2) + 1));

        uint[] Result;

        if (IncludeLength)
        {
            Result = new uint[n + 1];
            Result[n] = (uint)Data.Length;
        }
        else
        {
            Result = new uint[n];
        }

        n = Data.Length;

        for (int i = 0; i < n; ++i)
        {
            // Packing is little-endian: byte i goes into word i/4 at bit offset 8*(i%4).
            Result[i >> 2] |= (uint)Data[i] << ((i & 3) << 3);
        }

        return Result;
    }

    private static byte[] ToByteArray(UInt32[] Data, bool IncludeLength)
    {
        int n;
        if (IncludeLength)
        {
            uint length = Data[Data.Length - 1];
            // A stored length larger than the data words can hold gives null.
            if (length > (uint)((Data.Length - 1) << 2))
            {
                return null;
            }
            n = (int)length;
        }
        else
        {
            // Without a length word each word yields four bytes, so ciphertext keeps its padding
            // and its length word.
            n = Data.Length << 2;
        }

        byte[] Result = new byte[n];

        for (int i = 0; i < n; ++i)
        {
            Result[i] = (byte)(Data[i >> 2] >> ((i & 3) << 3));
        }
        return Result;
    }
}
