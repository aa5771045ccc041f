namespace TeldaLio
{
    /// <summary>
    /// Decrypts the CoMa values that the sync writes: each character was XOR-ed with the config key's characters in turn.
    /// </summary>
    public static class CustomEncryption
    {
        public static string Decrypt(string cipher, string key)
        {
            if (string.IsNullOrEmpty(key))
                return cipher;
            char[] plain = new char[cipher.Length];
            for (int i = 0; i < cipher.Length; i++)
                plain[i] = (char)(cipher[i] ^ key[i % key.Length]);
            return new string(plain);
        }
    }
}
