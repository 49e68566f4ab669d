/*
 * Serves files under a root directory as buffered streams. Each path is joined to the root by
 * plain concatenation, so it needs its own leading separator: "C:\r" + "\a.js". When no root is
 * passed, Init takes it from the resource-root environment variable and creates the directory if
 * it is missing.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace JaltaVan.Utility
{
    public class UnencryptLocalFileResourceProvider : ResourceProvider
    {
        private String root;

        public UnencryptLocalFileResourceProvider(String path = null)
        {
            root = path;
        }

        public void Cleanup() { }

        public bool Exists(string path)
        {
            return File.Exists(root + path);
        }

        public bool Init()
        {
            // If the variable is unset, root stays null and CreateDirectory throws
            // ArgumentNullException, which is not caught.
            if (root == null)
            {
                root = Environment.GetEnvironmentVariable(EncryptedLocalFileResourceProvider.PARAM_RESOURCE_ROOT_NAME);
            }
            if (!Directory.Exists(root))
            {
                try
                {
                    Directory.CreateDirectory(root);
                }
                catch (UnauthorizedAccessException)
                {
                    // Only a permission failure gives false. Other IO errors propagate.
                    return false;
                }
            }
            return true;
        }

        public Stream Load(string path)
        {
            // Throws if the file is absent, and the caller owns the stream and must dispose it.
            return new BufferedStream(new FileStream(root + path, FileMode.Open, FileAccess.Read));
        }

        public Stream Store(string path)
        {
            // FileMode.Create truncates an existing file.
            return new BufferedStream(new FileStream(root + path, FileMode.Create));
        }

        public System.IO.Stream Load1(string path)
        {
            return new BufferedStream(new FileStream(root + path, FileMode.Open, FileAccess.Read));
        }
    }
}
