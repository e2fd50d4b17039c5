/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, passing ciphertext around
 * as Base64 text or raw bytes. Each public method builds both key and IV from one key string,
 * either the built-in secret or the caller's: its UTF-8 bytes are the key and its first 16
 * characters are the IV. The public wrappers do the Base64 step and hand bytes to two private
 * stream-based workers. A failed decrypt returns "keyError" instead of throwing.
 */
using UnityEngine.Purchasing.Security;

public class GamePhoSecurity
{
	/// <summary>
	/// Every overload without a key parameter uses this. Its UTF-8 length must be a valid AES key
	/// length, and it needs at least 16 characters to form the IV.
	/// </summary>
	private static readonly string secret = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
	public static readonly string onlineKey = "REPLACE_WITH_32_CHAR_ONLINE_KEY!";

	public static string DecryptStringAES(string cipherText)
	{
		var keybytes = System.Text.Encoding.UTF8.GetBytes(secret);
		// Substring(0, 16) throws ArgumentOutOfRangeException for a key shorter than 16
		// characters. The IV has the 16 bytes a 128-bit block needs only when those characters are
		// one byte each in UTF-8.
		var iv = System.Text.Encoding.UTF8.GetBytes(secret.Substring(0, 16));

		// Malformed Base64 throws FormatException here, outside the decryptor's try, so it reaches
		// the caller instead of becoming "keyError". An empty string decodes to no bytes, and the
		// worker then throws ArgumentNullException.
		var encrypted = System.Convert.FromBase64String(cipherText);
		var decriptedFromJavascript = DecryptStringFromBytes(encrypted, keybytes, iv);
		return decriptedFromJavascript;
	}

	public static string DecryptStringAES(string cipherText,string key)
	{
		var keybytes = System.Text.Encoding.UTF8.GetBytes(key);
		var iv = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 16));

		var encrypted = System.Convert.FromBase64String(cipherText);
		var decriptedFromJavascript = DecryptStringFromBytes(encrypted, keybytes, iv);
		return decriptedFromJavascript;
	}

	public static string EncryptStringAES(string plainText)
	{
		var keybytes = System.Text.Encoding.UTF8.GetBytes(secret);
		var iv = System.Text.Encoding.UTF8.GetBytes(secret.Substring(0, 16));

		var encryptStringToBytes = EncryptStringToBytes(plainText, keybytes, iv);
		// Example: 5 ASCII characters become 5 bytes, PKCS7 pads them to one 16-byte block, and
		// Base64 of 16 bytes is 24 characters. Exactly 16 input bytes grow to 32, because PKCS7
		// always adds padding.
		return System.Convert.ToBase64String(encryptStringToBytes);
	}

	public static string EncryptStringAES(string plainText,string key)
	{
		var keybytes = System.Text.Encoding.UTF8.GetBytes(key);
		var iv = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 16));

		var encryptStringToBytes = EncryptStringToBytes(plainText, keybytes, iv);
		return System.Convert.ToBase64String(encryptStringToBytes);
	}


	/// <summary>
	/// Returns the raw ciphertext without Base64, always with the built-in secret.
	/// </summary>
	public static byte[] EncryptStringAESToBytes(string plainText)
	{
		var keybytes = System.Text.Encoding.UTF8.GetBytes(secret);
		var iv = System.Text.Encoding.UTF8.GetBytes(secret.Substring(0, 16));

		var encryptStringToBytes = EncryptStringToBytes(plainText, keybytes, iv);
		return (encryptStringToBytes);
	}

	private static byte[] EncryptStringToBytes( string plainText, byte[] key, byte[] iv)
	{
        // Check arguments.
        if (plainText == null || plainText.Length <= 0)
            throw new System.ArgumentNullException("plainText");
        if (key == null || key.Length <= 0)
            throw new System.ArgumentNullException("key");
        if (iv == null || iv.Length <= 0)
            throw new System.ArgumentNullException("iv");
        byte[] encrypted;
        // Create an RijndaelManaged object
        // with the specified key and IV.
        using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
        {
			rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
			rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			rijAlg.KeySize = 256;
			rijAlg.BlockSize = 128;

			// Assigning Key sets the key size from the array's own length, so the key bytes must
			// be 16, 24 or 32 long or this throws CryptographicException.
			rijAlg.Key = key;
            rijAlg.IV = iv;

            // Create an encryptor to perform the stream transform.
            System.Security.Cryptography.ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

            // Create the streams used for encryption.
            using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream())
            {
                using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    using (System.IO.StreamWriter swEncrypt = new System.IO.StreamWriter(csEncrypt))
                    {
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                    // ToArray runs after the StreamWriter is disposed. Disposing it closes the
                    // CryptoStream, which writes the final padded block, so reading any earlier
                    // would lose that block.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        // Return the encrypted bytes from the memory stream.
        return encrypted;
    }

    private static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
    {
        // Check arguments.
        if (cipherText == null || cipherText.Length <= 0)
            throw new System.ArgumentNullException("cipherText");
        if (key == null || key.Length <= 0)
            throw new System.ArgumentNullException("key");
        if (iv == null || iv.Length <= 0)
            throw new System.ArgumentNullException("iv");

        // Declare the string used to hold
        // the decrypted text.
        string plaintext = null;

        // Create an RijndaelManaged object
        // with the specified key and IV.
        using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
        {
			rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
			rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			rijAlg.KeySize = 256;
			rijAlg.BlockSize = 128;
			rijAlg.Key = key;
            rijAlg.IV = iv;

            // Create a decrytor to perform the stream transform.
            System.Security.Cryptography.ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

            // Only errors from the streams are caught, such as bad padding from a wrong key or
            // damaged data. The argument checks and the Key/IV setup above still throw.
            try
            {
                // Create the streams used for decryption.
                using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(cipherText))
                {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (System.IO.StreamReader srDecrypt = new System.IO.StreamReader(csDecrypt))
                        {

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                // Every decrypt failure ends here with this fixed text, so a caller can tell
                // failure apart only by comparing the result with it.
                plaintext = "keyError";
            }
        }

        return plaintext;
    }

}
