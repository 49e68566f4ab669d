using System.Security.Cryptography;

namespace Fenrozo.Coding
{
    /// <summary>
    /// 加解密助手
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// AES解密 (ECB, PKCS7). A wrong key or bad padding throws CryptographicException.
        /// </summary>
        /// <param name="data">密文</param>
        /// <param name="key">密钥，长度需为16、24或32字节</param>
        /// <returns>明文</returns>
        public static byte[] AesDecode(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}
