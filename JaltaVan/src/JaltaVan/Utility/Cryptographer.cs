/*
 * Converts between UTF-8 text and upper-case hex ciphertext using Triple DES in ECB mode with
 * PKCS7 padding. Decrypt reverses Encrypt only when it is given the same key. Each call builds its
 * own provider, so no state is shared.
 */
using System.Security.Cryptography;
using System.Text;

namespace JaltaVan.Utility
{
    /// <summary>
    /// 加解密助手
    /// </summary>
    public class Cryptographer
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="input">加密字符</param>
        /// <param name="key">密钥，长度需为16或24字节</param>
        /// <returns></returns>
        public static string Encrypt(string input, byte[] key)
        {
            TripleDESCryptoServiceProvider m_des = new TripleDESCryptoServiceProvider();

            m_des.Key = key;
            // ECB encrypts each 8-byte block on its own, so equal input under the same key always
            // gives the same hex output.
            m_des.Mode = CipherMode.ECB;
            m_des.Padding = PaddingMode.PKCS7;

            ICryptoTransform des_encrypt = m_des.CreateEncryptor();

            byte[] inBuffer = Encoding.UTF8.GetBytes(input);

            // PKCS7 pads up to whole 8-byte blocks. For example, 5 input bytes give 8 output
            // bytes, and exactly 8 give 16.
            byte[] outBuffer = des_encrypt.TransformFinalBlock(inBuffer, 0, inBuffer.Length);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < outBuffer.Length; i++)
            {
                // "X02" writes two zero-padded upper-case digits per byte, so 10 becomes "0A" and
                // the string is twice the byte count.
                sb.Append(outBuffer[i].ToString("X02"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="input">解密字符</param>
        /// <param name="key">密钥，长度需为16或24字节</param>
        /// <returns></returns>
        public static string Decrypt(string input, byte[] key)
        {
            TripleDESCryptoServiceProvider m_des = new TripleDESCryptoServiceProvider();

            m_des.Key = key;
            m_des.Mode = CipherMode.ECB;
            m_des.Padding = PaddingMode.PKCS7;

            ICryptoTransform des_decrypt = m_des.CreateDecryptor();

            // Two hex characters make one byte. With an odd-length input, integer division drops
            // the last character.
            byte[] inBuffer = new byte[input.Length / 2];

            int j = 0;
            for (int i = 0; i < inBuffer.Length; i++)
            {
                j = i * 2;
                string sByte = input.Substring(j, 2);
                // HexNumber parsing accepts either letter case. A non-hex pair throws
                // FormatException.
                inBuffer[i] = byte.Parse(sByte, System.Globalization.NumberStyles.HexNumber,
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            // Removing the padding here fails with CryptographicException when the input is not
            // whole blocks or the padding does not check out, as happens with a wrong key.
            byte[] outBuffer = des_decrypt.TransformFinalBlock(inBuffer, 0, inBuffer.Length);

            return Encoding.UTF8.GetString(outBuffer);
        }
    }
}
