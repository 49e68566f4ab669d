/*
 * Tests ClientBridgeObject.PeekExchangeData against files in the temp folder named after the
 * application with ".exchange.dat" appended. Each file is encrypted with AES in ECB mode with
 * PKCS7 padding, under the UTF-8 bytes of a key text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JaltaVan.Plugin.ClientBridge;
using Xunit;

namespace JaltaVan.Tests
{
    public class ClientBridgeTests
    {
        private static string WriteExchangeFile(string application, string keyText, string text)
        {
            string file = Path.Combine(Path.GetTempPath(), application + ".exchange.dat");
            using (var aes = Aes.Create())
            {
                // The 16-character key gives 16 UTF-8 bytes, which is an AES-128 key; the Key
                // setter throws on an invalid length.
                aes.Key = Encoding.UTF8.GetBytes(keyText);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                File.WriteAllBytes(file, aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
            return file;
        }

        [Fact]
        public void PeekExchangeData_DecodesWithTheKeyAndDeletesTheFile()
        {
            // A fresh GUID in the name keeps tests and runs from sharing an exchange file.
            string app = "bridge" + Guid.NewGuid().ToString("N");
            string file = WriteExchangeFile(app, "0123456789abcdef", "{\"user\":\"张三\"}");

            Assert.Equal("{\"user\":\"张三\"}", new ClientBridgeObject().PeekExchangeData(app, "0123456789abcdef"));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void PeekExchangeData_WrongKeyOrMissingOrOutsideTemp_GiveNull()
        {
            string app = "bridge" + Guid.NewGuid().ToString("N");
            string file = WriteExchangeFile(app, "0123456789abcdef", "secret text");
            var bridge = new ClientBridgeObject();

            // A wrong key yields null and leaves the file in place, whereas the successful read
            // above deletes it.
            Assert.Null(bridge.PeekExchangeData(app, "fedcba9876543210"));
            Assert.True(File.Exists(file));
            File.Delete(file);
            // Once the file is gone, even the right key gives null.
            Assert.Null(bridge.PeekExchangeData(app, "0123456789abcdef"));

            // A file one folder above temp, reached through "..", is never read.
            string outside = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Path.GetTempPath()).TrimEnd(Path.DirectorySeparatorChar)), app + ".exchange.dat");
            try
            {
                File.Copy(WriteExchangeFile(app, "0123456789abcdef", "secret text"), outside, true);
                // Joined to the temp folder, "../" plus the name points at the copy in the parent
                // folder; the bridge must return null and leave that copy untouched.
                Assert.Null(bridge.PeekExchangeData("../" + app, "0123456789abcdef"));
                Assert.True(File.Exists(outside));
            }
            finally
            {
                File.Delete(outside);
                File.Delete(file);
            }
        }
    }
}
