using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// Encrypts text with a pass phrase (AES, key derived with PBKDF2). The salt and IV are random per
/// call and stored in front of the cipher text, so the same text encrypts differently each time.
/// </summary>
public static class StringCipher
{
    private const int SaltSize = 16;
    private const int Iterations = 10000;

    public static string Encrypt(string plainText, string passPhrase)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        using var aes = Aes.Create();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 32);
        aes.GenerateIV();

        using var output = new MemoryStream();
        output.Write(salt);
        output.Write(aes.IV);
        using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
        {
            var bytes = Encoding.UTF8.GetBytes(plainText ?? "");
            crypto.Write(bytes, 0, bytes.Length);
        }

        return Convert.ToBase64String(output.ToArray());
    }

    public static string Decrypt(string cipherText, string passPhrase)
    {
        var data = Convert.FromBase64String(cipherText);
        using var aes = Aes.Create();
        var salt = data.AsSpan(0, SaltSize).ToArray();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 32);
        aes.IV = data.AsSpan(SaltSize, 16).ToArray();

        using var input = new MemoryStream(data, SaltSize + 16, data.Length - SaltSize - 16);
        using var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read);
        using var reader = new StreamReader(crypto, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}
