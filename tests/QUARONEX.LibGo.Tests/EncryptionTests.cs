using System.Security.Cryptography;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

// Stored credentials and encrypted settings: what is encrypted with a key reads back with it.
public class EncryptionTests
{
    [Fact]
    public void EncryptString_RoundTripsWithTheSameKey()
    {
        var key = RandomNumberGenerator.GetBytes(16);
        const string text = "<ConnectionString>Host=db;Password=päss</ConnectionString>";
        var encrypted = new Encryption(key).EncryptString(text);

        Assert.DoesNotContain("Password", encrypted);
        Assert.Equal(text, new Encryption(key).DecryptString(encrypted));
        Assert.Equal(text, new Encryption(key).DecryptStringFromBytes(new Encryption(key).EncryptStringToBytes(text)));
    }
}
