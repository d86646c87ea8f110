/*
 * Stores the last request number in a text file under a relative path, which resolves against the
 * current working directory. GetRequestId only reads the file, so a caller must call SetRequestId
 * to record the number it used. Every file error is swallowed.
 */
using System;
using System.IO;

namespace ServerPosBcService
{
    public static class RequestHelper
    {
        private static string _fileName = "LastRequest.txt";

        public static int GetRequestId()
        {
            try
            {
                int lastId = 0;
                if (File.Exists(_fileName))
                {
                    // TryParse sets lastId to 0 on unreadable content, so a bad file yields 1, the
                    // same as a missing one.
                    int.TryParse(File.ReadAllText(_fileName).Trim(), out lastId);
                }
                lastId++;
                return lastId;
            }
            catch (Exception)
            {
            }
            // Reached only when reading the file threw.
            return 1;
        }

        public static void SetRequestId(int id)
        {
            try
            {
                File.WriteAllText(_fileName, string.Format("{0:D}", id));
            }
            catch (Exception)
            {
            }
        }

        public static void ClearRequestId()
        {
            try
            {
                if (File.Exists(_fileName))
                {
                    File.Delete(_fileName);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
