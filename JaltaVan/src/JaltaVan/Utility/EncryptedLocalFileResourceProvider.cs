using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace JaltaVan.Utility
{
    /// <summary>
    /// 加密的本地文件资源读取程序.
    /// </summary>
    public class EncryptedLocalFileResourceProvider : ResourceProvider
    {
        //可以通过设定JaltaVan.LocalFileResourceProvider.dir来指定资源文件根目录
        /// <summary>
        /// The environment variable that names the resource root directory.
        /// </summary>
        public const string PARAM_RESOURCE_ROOT_NAME = "JaltaVan.LocalFileResourceProvider.dir";

        /// <summary>
        /// The key (placeholder)
        /// </summary>
        private static byte[] key = new byte[]{
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
        /// <summary>
        /// The IV (placeholder)
        /// </summary>
        private static byte[] IV = new byte[]{
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };


        /// <summary>
        /// Gets or sets the root.
        /// </summary>
        /// <value>The root.</value>
        public string Root
        {
            set { root = value; }

            get { return root; }
        }



        private string root;



        /// <summary>
        /// 初始化资源解析器
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            //从环境变量获取资源根目录
            Root = Environment.GetEnvironmentVariable(PARAM_RESOURCE_ROOT_NAME);
            if (Root == null)
            {
                //如果是空，使用程序目录下的www目录
                Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www");
            }
            else
            {
                //如果是相对目录，相对于程序目录
                if (Root.IndexOf(":\\", StringComparison.Ordinal) < 0)
                {
                    Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                        Root);
                }
            }

            if (Root.Last() == '/' || Root.Last() == '\\')
            {
                Root = Root.Remove(Root.Length - 1, 1);
            }

            if (!Directory.Exists(Root))
            {
                Directory.CreateDirectory(Root);
            }

            return true;
        }

        //读取字符流

        /// <summary>
        /// Loads the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Stream.</returns>
        public Stream Load(string path)
        {
            try
            {
                return new CryptoStream(new BufferedStream(new FileStream(Root + path, FileMode.Open)),
                    new RijndaelManaged().CreateDecryptor(key, IV), CryptoStreamMode.Read);
            }
            catch (IOException)
            {
                return null;
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the file at the specified path as it is, without the root or decryption.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Stream.</returns>
        public Stream Load1(string path)
        {
            try
            {
                return new BufferedStream(new FileStream(path, FileMode.Open, FileAccess.Read));
            }
            catch (IOException e)
            {
                LogHelper.Error(e.Message);
                return null;
            }
            catch (System.Security.SecurityException e)
            {
                LogHelper.Error(e.Message);
                return null;
            }
        }


        //存储字符流

        /// <summary>
        /// Stores the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Stream.</returns>
        public Stream Store(string path)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(Root + path);

                if (!Directory.Exists(fileInfo.DirectoryName))
                {
                    Directory.CreateDirectory(fileInfo.DirectoryName);
                }

                BufferedStream bufferStream = new BufferedStream(new FileStream(fileInfo.FullName,
                        FileMode.Create));

                RijndaelManaged rmd = new RijndaelManaged();

                return new CryptoStream(bufferStream, rmd.CreateEncryptor(key, IV), CryptoStreamMode.Write);
            }
            catch (IOException)
            {
                return null;
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
        }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public void Cleanup()
        {
        }

        //判断文件存在性

        /// <summary>
        /// Determines whether the specified path exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns><c>true</c> if the specified path exists; otherwise, <c>false</c>.</returns>
        public bool Exists(string path)
        {
            return File.Exists(root + path);
        }
    }

}
