/*
 * Encrypt writes a fresh random salt and IV ahead of the ciphertext, and Decrypt reads them back
 * in the same order and sizes before decrypting the rest, so the two methods must keep that header
 * layout in step. CreateAes derives the AES key from the key string and the file's salt, so one
 * key string yields a different AES key for each file.
 */
using System.IO;
using System.Security.Cryptography;

namespace Rentadex.PackageEngine
{
    /// <summary>
    /// Whole-file encryption of the package format: AES-256 (CBC) with a key derived from the
    /// package key by PBKDF2 and a random salt. The file holds the salt, the IV and then the
    /// encrypted archive. Decrypting with another key, or a file that is not such a package,
    /// throws CryptographicException.
    /// </summary>
    internal class Encryptor
    {
        private const int SaltSize = 16;
        /// <summary>
        /// Neither the iteration count nor the salt size is stored in the file, so changing either
        /// makes existing packages unreadable.
        /// </summary>
        private const int Iterations = 10000;
        private readonly string _key;

        public Encryptor(string key)
        {
            _key = key;
        }

        public void Encrypt(string sourceFileName, string destinationFileName)
        {
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            using (Aes aes = CreateAes(salt))
            using (FileStream output = File.Create(destinationFileName))
            {
                // Set before CreateEncryptor reads it, so the IV written to the header is the one
                // used.
                aes.GenerateIV();
                output.Write(salt, 0, salt.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream writes the final padded block and closes the output
                // stream.
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                using (FileStream input = File.OpenRead(sourceFileName))
                {
                    input.CopyTo(crypto);
                }
            }
        }

        public void Decrypt(string sourceFileName, string destinationFileName)
        {
            using (FileStream input = File.OpenRead(sourceFileName))
            {
                byte[] salt = ReadHeader(input, SaltSize);
                using (Aes aes = CreateAes(salt))
                {
                    // AES blocks are 128 bits, so the IV is 16 bytes and the header is 32 bytes in
                    // all.
                    aes.IV = ReadHeader(input, aes.BlockSize / 8);
                    using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (FileStream output = File.Create(destinationFileName))
                    {
                        crypto.CopyTo(output);
                    }
                }
            }
        }

        private Aes CreateAes(byte[] salt)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(_key, salt, Iterations))
            {
                // 32 bytes give the 256-bit key.
                aes.Key = derived.GetBytes(32);
            }
            return aes;
        }

        private static byte[] ReadHeader(Stream input, int count)
        {
            byte[] buffer = new byte[count];
            // One Read must return the full count; anything shorter is treated as a file that
            // isn't a package.
            if (input.Read(buffer, 0, count) != count)
            {
                throw new CryptographicException("The file is too short to be a package.");
            }
            return buffer;
        }
    }
}
