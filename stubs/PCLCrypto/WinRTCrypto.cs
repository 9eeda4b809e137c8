// Stands in for the PCLCrypto package, which no registry here serves: only the members that
// CryptographyHelper calls. The work is handed on to System.Security.Cryptography.Aes.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public interface ICryptographicKey
    {
    }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }

    public interface ICryptographicEngine
    {
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv);
    }

    public static class WinRTCrypto
    {
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new AesCbcPkcs7();

        public static ICryptographicEngine CryptographicEngine { get; } = new AesCbcPkcs7();
    }

    class AesCbcPkcs7 : ISymmetricKeyAlgorithmProviderFactory, ISymmetricKeyAlgorithmProvider, ICryptographicEngine
    {
        class Key : ICryptographicKey
        {
            public byte[] Material;
        }

        /// <summary>
        /// The algorithm argument is ignored and AES-CBC-PKCS7 is always returned, whereas
        /// PCLCrypto opens a provider for the algorithm that is asked for.
        /// </summary>
        public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm)
        {
            return this;
        }

        public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial)
        {
            return new Key { Material = keyMaterial };
        }

        /// <summary>
        /// A null IV means a zero IV.
        /// </summary>
        public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(((Key)key).Material, iv ?? new byte[16]))
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
