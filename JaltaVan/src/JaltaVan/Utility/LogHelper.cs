/*
 * Wraps one log4net logger, named after LogHelper, in static delegate fields, so callers write
 * LogHelper.Info(msg) or LogHelper.Error(msg).
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using log4net;
namespace JaltaVan.Utility
{
    public class LogHelper
    {
        public delegate void DDebug(object message);
        public delegate void DInfo(object message);
        public delegate void DWarn(object message);
        public delegate void DError(object message);
        public delegate void DFatal(object message);

        private static readonly ILog logger = LogManager.GetLogger(typeof(LogHelper));
        /// <summary>
        /// Bound once when the type initialises. The fields are public and assignable, so replacing
        /// one redirects every later call.
        /// </summary>
        public static DInfo Info = logger.Info;
        public static DError Error = logger.Error;
    }
}
