/*
 * Encrypts and decrypts strings with Rijndael, taking the key and IV from a password through
 * Rfc2898DeriveBytes with a fixed salt and 1000 iterations. Encrypt turns the UTF-8 bytes into
 * Base64 ciphertext and Decrypt reverses each step, so text round-trips only with the same
 * password.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melmevan
{
    public class Encryption
    {
        public static string Encrypt(string plainText, string pwd)
        {
            var encryptor = new RijndaelManaged();
            byte[] key, iv;
            GenerateKeyFromPassword(pwd, encryptor.KeySize, out key, encryptor.BlockSize, out iv);
            encryptor.Key = key;
            encryptor.IV = iv;
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            var encryptTransform = encryptor.CreateEncryptor();
            var cryptBytes = encryptTransform.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            encryptTransform.Dispose();
            return Convert.ToBase64String(cryptBytes);
        }

        public static string Decrypt(string cryptText, string pwd)
        {
            var decryptor = new RijndaelManaged();
            byte[] key, iv;
            GenerateKeyFromPassword(pwd, decryptor.KeySize, out key, decryptor.BlockSize, out iv);
            decryptor.Key = key;
            decryptor.IV = iv;
            byte[] cryptBytes = Convert.FromBase64String(cryptText);
            var decryptTransform = decryptor.CreateDecryptor();
            byte[] plainBytes = decryptTransform.TransformFinalBlock(cryptBytes, 0, cryptBytes.Length);
            decryptTransform.Dispose();
            return Encoding.UTF8.GetString(plainBytes);
        }

        private static void GenerateKeyFromPassword(string pwd, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            var salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
            var password = new Rfc2898DeriveBytes(pwd, salt);
            password.IterationCount = 1000;
            // The key and the IV come from successive GetBytes calls on one derived stream; with
            // the default sizes of 256 and 128 bits, that is 32 key bytes followed by the next 16
            // bytes as the IV.
            key = password.GetBytes(keySize / 8);
            iv = password.GetBytes(blockSize / 8);
        }
    }
}
