using System;
using System.Security.Cryptography;
using System.Text;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Symmetric AES cipher (CBC, PKCS7, zero IV) with the key the caller passes. The same input and
/// key always give the same output. Strings are UTF-8; string cipher text is Base64.
/// </summary>
public sealed class Encryption
{
    private readonly byte[] key;

    public Encryption(byte[] key)
    {
        this.key = (byte[])key.Clone();
    }

    public byte[] DecryptBytes(byte[] data) => transform(data, false);

    public byte[] EncryptStringToBytes(string text) => transform(Encoding.UTF8.GetBytes(text), true);

    public string DecryptStringFromBytes(byte[] data) => Encoding.UTF8.GetString(DecryptBytes(data));

    public string EncryptString(string text) => Convert.ToBase64String(EncryptStringToBytes(text));

    public string DecryptString(string text) => DecryptStringFromBytes(Convert.FromBase64String(text));

    private byte[] transform(byte[] data, bool encrypt)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        var iv = new byte[aes.BlockSize / 8];
        return encrypt
            ? aes.EncryptCbc(data, iv, PaddingMode.PKCS7)
            : aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
    }
}
