using System;
using System.Text;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// A plain, reversible encoding of a text with a key (not encryption): the UTF-8 bytes XORed with
/// the key's bytes in turn, as Base64.
/// </summary>
public static class SimplePasswordEncoding
{
    public static string EncodePassword(string key, string text)
    {
        var keyBytes = Encoding.UTF8.GetBytes(key);
        var bytes = Encoding.UTF8.GetBytes(text);
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] ^= keyBytes[i % keyBytes.Length];
        return Convert.ToBase64String(bytes);
    }
}
