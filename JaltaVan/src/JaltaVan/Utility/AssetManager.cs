/*
 * A single shared instance keeps an index of extension asset streams: outer keys are extension
 * names, inner keys are slash-separated paths, and both ignore case. Either loader rebuilds the
 * whole index from the "extensions" folder under the application base directory. One reads
 * embedded resources from each top-level DLL; the other reads .js and .css files from each
 * subfolder into memory. Until a loader runs, the index is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace JaltaVan.Utility
{
    public sealed class AssetManager : IDisposable
    {
        private AssetManager()
        {
        }
        private static readonly AssetManager __instance = new AssetManager();
        public static AssetManager Instance
        {
            get
            {
                return __instance;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
        }
        ~AssetManager()
        {
            Dispose(false);
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
        }

        private Dictionary<string, Dictionary<string, Stream>> _assets;

        /// <summary>
        /// Turns a resource name into a path by making every dot after the first one a slash,
        /// except the dot before the extension. For example, "Ext.scripts.app.js" gives
        /// Substring(3, 12) = ".scripts.app", so the result is "/scripts/app.js". A name with no
        /// dot makes IndexOf return -1, and Substring then throws.
        /// </summary>
        private string ExtractFilePath(string name)
        {
            int firstDotIndex = name.IndexOf('.');
            string extension = Path.GetExtension(name);
            var path = name.Substring(firstDotIndex, name.Length - extension.Length - firstDotIndex)
                .Replace('.', '/') + extension;
            return path;
        }

        public void LoadAllAssets()
        {
            // The new index is assigned before the folder check, so a missing folder leaves an
            // empty index rather than the previous one.
            _assets = new Dictionary<string, Dictionary<string, Stream>>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extensions");
            if (!Directory.Exists(path))
            {
                LogHelper.Error("extensions 文件夹不存在");
                return;
            }
            string[] files = Directory.GetFiles(path, "*.dll", SearchOption.TopDirectoryOnly);
            foreach (string file in files)
            {
                Assembly assembly = Assembly.Load(File.ReadAllBytes(file));
                string[] names = assembly.GetManifestResourceNames();
                Dictionary<string, Stream> streams = new Dictionary<string, Stream>(StringComparer.OrdinalIgnoreCase);
                foreach (var name in names)
                {
                    var filePath = ExtractFilePath(name);
                    // Add throws if two resource names map to the same path, ignoring case.
                    streams.Add(filePath, assembly.GetManifestResourceStream(name));
                }
                _assets.Add(Path.GetFileNameWithoutExtension(file), streams);
            }
        }
        public void LoadAllAssetsFromPath()
        {
            _assets = new Dictionary<string, Dictionary<string, Stream>>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extensions");
            if (!Directory.Exists(path))
            {
                LogHelper.Error("extensions 文件夹不存在");
                return;
            }
            string[] dirs = Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
            foreach (var assetPath in dirs)
            {
                var dir = new DirectoryInfo(assetPath);
                Dictionary<string, Stream> streams = new Dictionary<string, Stream>(StringComparer.OrdinalIgnoreCase);
                var files = new string[] { "*.js", "*.css" }.SelectMany(i => Directory.GetFiles(assetPath, i, SearchOption.AllDirectories)).ToArray();
                foreach (var file in files)
                {
                    // The file is read into memory, so no file handle stays open.
                    var f = new MemoryStream(File.ReadAllBytes(file));
                    // Strips the subfolder's full path from the file path, so the keys match the
                    // DLL loader's shape: "…/extensions/Foo/js/app.js" becomes "/js/app.js" under
                    // "Foo".
                    streams.Add(file.Replace(dir.FullName, "").Replace("\\", "/"), f);
                }
                _assets.Add(dir.Name, streams);
            }
        }
        public Dictionary<string, Dictionary<string, Stream>> assets
        {
            get { return _assets; }
        }
        /// <summary>
        /// Returns the stored inner dictionary itself, or null for an unknown name. Before any
        /// loader runs, ContainsKey on the null index throws, and the catch logs the error and also
        /// returns null.
        /// </summary>
        public Dictionary<string, Stream> GetStreams(string name)
        {
            try
            {
                if (!_assets.ContainsKey(name))
                {
                    return null;
                }
                return _assets[name];
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                return null;
            }
        }
    }
}
