/*
 * Converts whole files to Base64 text and back, reading or writing the entire file in one call, so
 * file and decode errors reach the caller.
 */
using System;
using System.IO;

namespace Sybenex.Utilities
{
    /// <summary>
    /// Moves files to and from Base64 text.
    /// </summary>
    public static class FileUtilities
    {
        public static string GetFileAsBase64String(string strFilePath)
        {
            return Convert.ToBase64String(File.ReadAllBytes(strFilePath));
        }

        public static void SaveBase64StringAsFile(string strBase64, string strFilePath)
        {
            File.WriteAllBytes(strFilePath, Convert.FromBase64String(strBase64));
        }
    }
}
