/*
 * Generates random strings of the constructor's length, reusing the same byte and char buffers on
 * each call.
 */
using System.Security.Cryptography;

namespace QUARONEX.LibGo.Helpers;

public sealed class RandomNameGenerator(int length) : IDisposable
{
    private const string RandomNameChars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
    private readonly byte[] buffer = new byte[length];
    private readonly char[] chars = new char[length];

    public string Generate()
    {
        RandomNumberGenerator.Fill(buffer);

        // Masking with 31 gives 0 to 31, exactly one index per alphabet character.
        for (var i = 0; i < chars.Length; i++) chars[i] = RandomNameChars[buffer[i] & 31];

        return new string(chars);
    }

    public void Dispose()
    {
    }
}
