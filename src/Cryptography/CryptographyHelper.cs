/*
 * Turns a Base64 AES-CBC ciphertext with PKCS7 padding back into a UTF-8 string. Decrypt parses
 * the key text into bytes, builds the key through CreateCryptoKey, and decrypts with no
 * initialization vector passed.
 */
using Newtonsoft.Json;
using PCLCrypto;
using System;
using System.Text;

namespace GesDocumentXamarin.Cryptography
{
    static class CryptographyHelper
    {
        public static string Decrypt(string s, string key)
        {
            // The key argument is JSON text that deserializes to a byte array, not raw key bytes.
            var symmetricKey = CreateCryptoKey(JsonConvert.DeserializeObject<byte[]>(key));

            var cipherBytes = Convert.FromBase64String(s);

            var clearBytes = WinRTCrypto.CryptographicEngine.Decrypt(symmetricKey, cipherBytes, null);

            return Encoding.UTF8.GetString(clearBytes, 0, clearBytes.Length);

        }

        private static ICryptographicKey CreateCryptoKey(byte[] hashedKey)
        {
            ISymmetricKeyAlgorithmProvider provider;

            provider = WinRTCrypto.SymmetricKeyAlgorithmProvider
                .OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            
            // AES accepts only 16, 24 or 32 key bytes.
            return provider.CreateSymmetricKey(hashedKey);
        }
    }
}
