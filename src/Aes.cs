/*
 * Encrypts and decrypts short strings with 128-bit Rijndael, turning ASCII text into Base64
 * ciphertext and back. Both methods rebuild the same key and IV from the fixed password and salt
 * through PBKDF2 with 1000 iterations. A string from Encryption can only be read back by
 * Decryption with these same constants, and equal inputs always give equal outputs.
 */
using System.Security.Cryptography;
using System.Text;
using System;

public class Aes
{
    /// <summary>
    /// ハードコードしているパスワード
    /// </summary>
    readonly static string password = "PASSWORD_PLACEHOLDER";

    /// <summary>
    /// ソルト
    /// </summary>
    readonly static string salt = "SALT_PLACEHOLDER";

	public static string Encryption(string key) {
        byte[] EncryptPlainText = Encoding.ASCII.GetBytes(key);

        RijndaelManaged aes = new RijndaelManaged();
        aes.KeySize = 128;
        aes.BlockSize = 128;

        byte[] saltByte = Encoding.UTF8.GetBytes(salt);
        Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, saltByte);
        deriveBytes.IterationCount = 1000;

        // The first 16 bytes of the derived stream become the key and the next 16 become the IV,
        // so these two calls must stay in the same order in both methods.
        aes.Key = deriveBytes.GetBytes(aes.KeySize / 8);
        aes.IV = deriveBytes.GetBytes(aes.BlockSize / 8);

        ICryptoTransform encryptor = aes.CreateEncryptor();

        // With the default CBC mode and PKCS7 padding, the output is rounded up to whole 16-byte
        // blocks: a 5-character input gives 16 bytes, which is 24 Base64 characters.
        byte[] encryptedBytes = encryptor.TransformFinalBlock(EncryptPlainText, 0, EncryptPlainText.Length);
        encryptor.Dispose();

        return Convert.ToBase64String(encryptedBytes);
    }

    public static string Decryption(string key) {
        // Throws FormatException when the input is not valid Base64, before any key is derived.
        byte[] encryptedBytes = Convert.FromBase64String(key);

        RijndaelManaged aes = new RijndaelManaged();
        aes.KeySize = 128;
        aes.BlockSize = 128;

        byte[] saltByte = Encoding.UTF8.GetBytes(salt);
        Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, saltByte);
        deriveBytes.IterationCount = 1000;

        aes.Key = deriveBytes.GetBytes(aes.KeySize / 8);
        aes.IV = deriveBytes.GetBytes(aes.BlockSize / 8);

        ICryptoTransform decryptor = aes.CreateDecryptor();

        // A wrong key or altered ciphertext usually surfaces here as a CryptographicException when
        // the padding is removed.
        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
        decryptor.Dispose();

        return Encoding.ASCII.GetString(decryptedBytes);
    }
}
