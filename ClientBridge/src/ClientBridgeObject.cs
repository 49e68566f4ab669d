/*
 * Lets browser JavaScript read a per-application file from the system temp folder once: the file
 * is AES-decrypted through Cryptography.AesDecode, returned as UTF-8 text, and deleted only if
 * decoding succeeds.
 */
using System;
using System.Text;
using System.IO;

using Chromium.WebBrowser;

using Fenrozo.Coding;

namespace JaltaVan.Plugin.ClientBridge
{
    [JSObject("ClientBridge")]
    public class ClientBridgeObject
    {
        public ClientBridgeObject()
        {

        }

        [JSFunction("peekExchangeData")]
        public string PeekExchangeData(string application, string keyText)
        {
            string tempPath = Path.GetFullPath(Path.GetTempPath());
            // The trailing separator makes the later prefix test accept only paths inside the
            // folder, not sibling folders whose names merely start the same way.
            if (!tempPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                tempPath += Path.DirectorySeparatorChar;
            }
            string exchangeFile = Path.GetFullPath(Path.Combine(tempPath,
                string.Format("{0}.exchange.dat", application)));

            // A name like "..\x" resolves outside the temp folder and yields null.
            if (!exchangeFile.StartsWith(tempPath, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (File.Exists(exchangeFile))
            {
                byte[] data = File.ReadAllBytes(exchangeFile);
                try
                {
                    // Without key text, only "iDeal" gets the built-in key; other applications get
                    // a null key.
                    byte[] key = keyText == null
                        ? (application == "iDeal" ? Encoding.UTF8.GetBytes("YOUR-AES-KEY-16B") : null)
                        : Encoding.UTF8.GetBytes(keyText);
                    string result = Encoding.UTF8.GetString(
                        Cryptography.AesDecode(data, key));
                    File.Delete(exchangeFile);
                    return result;
                }
                catch { }

                // Reached only when decoding throws, leaving the file in place.
                return null;
            }

            return null;
        }
    }
}
