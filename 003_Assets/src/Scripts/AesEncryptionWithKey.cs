using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts a text with a key for the wallet server: AES-256-CBC, PKCS7, key = SHA-256 of the key's UTF-8 bytes,
/// result = base64(IV + cipher text).
/// </summary>
public static class AesEncryptionWithKey
{
    public static string EncryptText(string plain, string key)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV, PaddingMode.PKCS7);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            Array.Copy(aes.IV, result, aes.IV.Length);
            Array.Copy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(result);
        }
    }
}
