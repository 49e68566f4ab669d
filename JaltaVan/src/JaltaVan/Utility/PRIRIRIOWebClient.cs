/*
 * Downloads remote data with a WebClient whose requests time out after a value read from
 * UserSettings.ini, and gives each download two attempts in total. All downloads pass through one
 * lock, so concurrent callers wait for each other. Also builds server URIs and registers a
 * certificate-validation callback that accepts a certificate only when no SSL policy error is
 * reported.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace JaltaVan.Utility
{
    public static class PRIRIRIOWebClient
    {
        /// <summary>
        /// Computed once at type initialisation, so later edits to UserSettings.ini are not seen. A
        /// missing or non-integer value gives 3000 ms, and reading can create the file.
        /// </summary>
        private static readonly int TIME_OUT_CHECK_URL = new Func<int>(() =>
        {
            int temp;
            return int.TryParse(IniHelper.GetConfigValue("UserSettings", "RequestTimeout", "UserSettings.ini"), out temp)
                ? temp
                : 3000;
        })(); //ms
        private class TimeoutWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                request.Timeout = TIME_OUT_CHECK_URL;
                return request;
            }
        }

        /// <summary>
        /// Total attempts, including the first, so 2 means one retry.
        /// </summary>
        private const int MAX_DOWNLOAD_RETRY_LIMIT = 2;

        private const string HEAD_CHECK_URL = "HEAD";

        private static object ThreadLock = new object();

        public static string MakeServerURI(string url, string baseAddress)
        {
            var uri = new UriBuilder(baseAddress);
            uri.Path = url;
            return uri.Uri.ToString();
        }

        public static void WebClientDownloadWithRetry(string url, string path)
        {
            LogHelper.Info("Try to download file to:" + path);
            var data = PRIRIRIOWebClient.WebClientDownloadDataWithRetry(url);
            System.IO.File.WriteAllBytes(path, data);
        }

        public static byte[] WebClientDownloadDataWithRetry(string url)
        {
            LogHelper.Info("Try to download remote file:" + url);
            Exception exception = null;
            for (int i = 1; i <= MAX_DOWNLOAD_RETRY_LIMIT; ++i)
            {
                try
                {
                    // The lock is held for the whole download, including any wait up to the
                    // timeout.
                    lock (ThreadLock)
                    {
                        using (var webClient = new PRIRIRIOWebClient.TimeoutWebClient())
                        {
                            return webClient.DownloadData(url);
                        }
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    LogHelper.Error("WebClientDownloadWithRetry method throws exception \n" + e.Message + e.StackTrace);

                }
            }
            if (exception != null)
            {
                // The last attempt's exception propagates. Earlier failures are only logged.
                throw exception;
            }
            throw new WebException("Download fail");
        }

        public static void SetCertificatePolicy()
        {
            // Each call appends another handler to the process-wide callback.
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(RemoteCertificateValidate);
        }
        private static bool RemoteCertificateValidate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            return error == SslPolicyErrors.None;
        }
    }
}
