/*
 * Converts strings to Base64 AES ciphertext and back, and decrypts whole files to text. The public
 * methods handle the UTF-8 and Base64 steps and pass raw bytes to AES_Encrypt or AES_Decrypt. Each
 * of those builds a new cipher from AdManager.Instance.TEST_TEST and the same zero-filled 16-byte
 * IV, so text only round-trips while both sides read the same key string.
 */
using UnityEngine;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;

public class AESCryptography
{
    public AESCryptography()
    {

    }


    static byte[] AES_Encrypt(byte[] bytesToBeEncrypted)
    {
        byte[] encryptedBytes = null;

        using (MemoryStream ms = new MemoryStream())
        {

            using (RijndaelManaged AES = new RijndaelManaged())
            {

                AES.KeySize = 256;
                AES.BlockSize = 128;
				// Setting Key also sets the key size, so the UTF-8 bytes of the key string must be
				// a valid AES key length. A 32-byte string gives the 256 bits set above, and other
				// lengths make the setter throw.
				AES.Key = System.Text.Encoding.UTF8.GetBytes(AdManager.Instance.TEST_TEST);
				AES.IV = new byte[16];
                AES.Mode = CipherMode.CBC;
                AES.Padding = PaddingMode.PKCS7;

                using (var cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                    // FlushFinalBlock writes the last padded block, and ms is only read after it.
                    // For example, 5 input bytes come out as one 16-byte block.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                encryptedBytes = ms.ToArray();
            }
        }
        return encryptedBytes;
    }

    static byte[] AES_Decrypt(byte[] bytesToBeDecrypted)
    {


        byte[] decryptedBytes = null;

        using (MemoryStream ms = new MemoryStream())
        {
            using (RijndaelManaged AES = new RijndaelManaged())
            {
                AES.KeySize = 256;
                AES.BlockSize = 128;

				AES.Key = System.Text.Encoding.UTF8.GetBytes(AdManager.Instance.TEST_TEST);
				AES.IV = new byte[16];
				AES.Mode = CipherMode.CBC;
				AES.Padding = PaddingMode.PKCS7;


                using (var cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                    // With the decryptor, the final flush checks and strips the padding, so a
                    // wrong key or truncated input throws here.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                decryptedBytes = ms.ToArray();
            }

        }

        return decryptedBytes;
    }

    public static string DecryptFromFile(string path)
    {
        byte[] encrytedInputBytes = File.ReadAllBytes(path);
        byte[] resBytes = AES_Decrypt(encrytedInputBytes);
        string resString = Encoding.UTF8.GetString(resBytes);
        return resString;

    }

    public static string Decrypt(string input)
    {
        try
        {
            byte[] encrytedInputBytes = Convert.FromBase64String(input);
            byte[] resBytes = AES_Decrypt(encrytedInputBytes);
            string resString = Encoding.UTF8.GetString(resBytes);
            return resString;
        }catch(Exception e )
        {
            // Any failure, including input that is not Base64, returns the input unchanged, so
            // plain text passes through.
            return input;
        }
    }

    public static string Encrypt(string input)
    {

        byte[] inputData = Encoding.UTF8.GetBytes(input);
        byte[] resData = AES_Encrypt(inputData);
        string resString = Convert.ToBase64String(resData);
        return resString;
    }

    // get string from bytes
    public static string getString(byte[] bytes)
    {
        // Packs two bytes per char after a flag char, which is '0' for an even byte count and '1'
        // for an odd one. For example, 3 bytes give 3 chars with flag '1', and the third byte
        // fills half of the last char.
        bool DoBufferExists = bytes.Length % 2 == 0;
        char[] chars = new char[1 + bytes.Length / 2 + (DoBufferExists ? 0 : 1)];
        chars[0] = (DoBufferExists ? '0' : '1');
        Buffer.BlockCopy(bytes, 0, chars, 2, bytes.Length);
        return new string(chars);
    }

    // get bytes from string
    public static byte[] getBytes(string str)
    {
        bool IsRawsBufferExists = str[0] == '0';
        // Reverses getString. An odd flag drops the padding byte, and the source byte offset 2
        // skips the flag char, so 3 chars with flag '1' yield 3 bytes.
        byte[] bytes = new byte[(str.Length - 1) * 2 + (IsRawsBufferExists ? 0 : (-1))];
        char[] input = str.ToCharArray();
        Buffer.BlockCopy(input, 2, bytes, 0, bytes.Length);
        return bytes;
    }

}
