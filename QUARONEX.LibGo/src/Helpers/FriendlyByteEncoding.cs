/*
 * Converts bytes to and from text made of 5-bit groups, each written as one character from a fixed
 * 32-character alphabet, with optional dashes between groups. Bits are consumed least-significant
 * first. GetString shifts each byte in above the leftover bits and emits the low five bits at a
 * time, and GetBytes reverses this while ignoring dashes.
 */
namespace QUARONEX.LibGo.Helpers;

using System;
using System.Collections.Generic;
using System.Text;

public static class FriendlyByteEncoding
{
    /// <summary>
    /// chars maps a 5-bit value to its character and numbers maps it back; both are filled from the
    /// same string, so each is the inverse of the other.
    /// </summary>
    private readonly static char[] chars;
    private readonly static Dictionary<char, Byte> numbers;

    static FriendlyByteEncoding()
    {
        string availChars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
        chars = new char[32];
        numbers = new Dictionary<char, byte>(32);
        for (Byte i = 0; i < 32; i++)
        {
            chars[i] = availChars[i];
            numbers.Add(availChars[i], i);
        }
    }

    /// <summary>
    /// Emits ceil(8·n / 5) characters for n bytes and pads the last group with zero bits, so {0x01}
    /// gives value 1 and then a 3-bit zero remainder, two characters in all. A dash is written
    /// before the next character once addDashEvery characters have gone out, so no dash trails; the
    /// default never adds one.
    /// </summary>
    public static string GetString(byte[] bytes, int addDashEvery = int.MaxValue)
    {
        var sb = new StringBuilder(2 * bytes.Length);
        int b;

        int a = 0, n = 0, outCount = 0;
        foreach (var input in bytes)
        {
            b = input << n;
            a += b;
            n += 8;
            for (; n >= 5; n -= 5)
            {
                b = a & 31;
                if (outCount == addDashEvery)
                {
                    outCount = 0;
                    sb.Append('-');
                }
                sb.Append(chars[b]);
                ++outCount;
                a >>= 5;
            }
        }
        for (; n > 0; n -= 5)
        {
            b = a & 31;
            if (outCount == addDashEvery)
            {
                outCount = 0;
                sb.Append('-');
            }
            sb.Append(chars[b]);
            ++outCount;
            a >>= 5;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Character lookup is exact and case-sensitive, and a character outside the alphabet throws
    /// KeyNotFoundException. Leftover bits become a final byte, so the two characters for {0x01}
    /// decode to {1, 0}. With byteCount 1 the trailing zero is trimmed to give {1}, but a nonzero
    /// extra byte throws.
    /// </summary>
    public static byte[] GetBytes(string str, int byteCount = -1)
    {
        var bytes = new List<Byte>(str.Length);
        int b;
        int a = 0, n = 0;
        foreach (var input in str)
        {
            if (input != '-')
            {
                b = numbers[input] << n;
                a += b;
                n += 5;
                for (; n >= 8; n -= 8)
                {
                    b = a & 255;
                    bytes.Add((byte)b);
                    a >>= 8;
                }
            }
        }
        for (; n > 0; n -= 8)
        {
            b = a & 255;
            bytes.Add((byte)b);
            a >>= 8;
        }

        if (byteCount >= 0)
        {
            if (byteCount > bytes.Count)
            {
                throw new Exception("Input string was too short for the requested byte count.");
            }
            else if (byteCount < bytes.Count)
            {
                for (int i = bytes.Count - 1; i >= byteCount; --i)
                {
                    if (bytes[i] != 0)
                    {
                        throw new Exception("Input string invalid for the requested byte count.");
                    }
                    bytes.RemoveAt(i);
                }
            }
        }

        return bytes.ToArray();
    }
}
