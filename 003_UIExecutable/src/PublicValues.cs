/*
 * Shares with the window the paths of the cookie file and of FiDownloader, and provides the two
 * network checks shown by the test button; both checks turn every exception into a plain result.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace UIExecutable
{
    class PublicValues
    {
        /// <summary>
        /// FiDownloader y lit les cookies qu'il envoie avec le téléchargement.
        /// </summary>
        internal static string sPathCookieFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FiCookie");
        /// <summary>
        /// La compilation place FiDownloader.exe à côté de UIExecutable.exe.
        /// </summary>
        internal static string sPathFiDonwloader = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "FiDownloader.exe");

        /// <summary>
        /// Sends one ping with a 32-byte payload and a one-second timeout; only a Success reply
        /// gives true, and a timeout, a failed reply or a thrown exception gives false.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            try
            {
                var myPing = new Ping();
                String host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                return (reply.Status == IPStatus.Success);
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Times ten downloads of the same file; each rate is 261 divided by the elapsed seconds,
        /// rounded, so a 0.5 s download gives 522.
        /// </summary>
        public static double GetSpeedInternet()
        {
            double per = 0;
            try
            {
                Double[] L_Double_Speed = new Double[10];
                for (int i = 0; i < 10; i++)
                {
                    int L_Int_Speed = 261;
                    WebClient Client = new WebClient();
                    string sPathTemp = System.IO.Path.GetTempFileName();
                    DateTime StartTime = DateTime.Now;
                    Client.DownloadFile("http://ajax.googleapis.com/ajax/libs/jquery/1.8.3/jquery.js", sPathTemp);
                    DateTime EndTime = DateTime.Now;
                    // Only the time counts: the client and the downloaded file are released.
                    Client.Dispose();
                    System.IO.File.Delete(sPathTemp);
                    L_Double_Speed[i] = Math.Round(L_Int_Speed / (EndTime - StartTime).TotalSeconds); //calculate kilobytes per second
                }
                // The average is set only after all ten downloads succeed; if any fails, the catch
                // returns 0 rather than a partial average.
                per = L_Double_Speed.Average();
                return per;
            }
            catch (Exception e)
            {
                return per;
            }

        }
    }
}
