using System.Runtime.CompilerServices;
using System.Security.Cryptography;
namespace JaltaVan.Utility
{
    /// <summary>
    /// Holds delegate types, one per log level, each taking the message to log.
    /// </summary>
    public class LogHelper
    {
        public delegate void DDebug(object message);
        public delegate void DInfo(object message);
        public delegate void DWarn(object message);
        public delegate void DError(object message);
        public delegate void DFatal(object message);
    }
}
