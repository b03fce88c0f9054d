/*
 * File utilities that test whether a file can be opened with given access and turn arbitrary text
 * into a usable file name.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace RalreLia.Shared.Assets
{
    public static class FileHelper
    {
        public static bool FileIsLocked(string filename, FileAccess fileAccess)
        {
            try
            {
                // The probe is to open and then close the stream; any IOException, including
                // file-not-found, is reported as locked.
                new FileStream(filename, FileMode.Open, fileAccess).Close();
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

		public static string MakeSafeFilename(string input)
        {
            string safeName = Regex.Replace(input, @"[\\/:*?""<>|]", "_");
            // Trimming runs after replacement, so an input like ".." becomes empty and falls back
            // to Untitled.
            safeName = safeName.Trim('.', ' ');
            if (String.IsNullOrWhiteSpace(safeName))
                safeName = "Untitled";
            return safeName;
        }
    }
}
