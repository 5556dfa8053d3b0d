// Stand-in for teboweb's web download helper (not served by any registry): a plain HTTP GET of url + file.
using System;
using System.IO;
using System.Net;

namespace teboweb
{
    public static class webdata
    {
        public static bool downloadFromWeb(string URL, string file, string targetFolder)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(URL + file, Path.Combine(targetFolder, file));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ReadWebFileToString(string URL, string file, out string sMsg, out string sText)
        {
            sMsg = "";
            sText = "";
            try
            {
                using (WebClient wc = new WebClient())
                {
                    sText = wc.DownloadString(URL + file);
                }
                return true;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return false;
            }
        }
    }
}
