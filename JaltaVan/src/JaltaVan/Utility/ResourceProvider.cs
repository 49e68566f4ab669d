/*
 * Contract for a store of streams addressed by path. In the implementation shown, Init must run
 * before the other calls when no root was given.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
namespace JaltaVan.Utility
{
    public interface ResourceProvider
    {
        bool Init();
        Stream Load(String path);
        Stream Load1(String path);
        Stream Store(String path);
        bool Exists(String path);
        void Cleanup();
    }
}
