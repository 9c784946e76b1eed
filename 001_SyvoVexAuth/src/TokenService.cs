/*
 * Stores a token under the user's roaming AppData in .config/refresh.token, protected with
 * MachineKey. Call Exists before Load, because Load reads the file directly.
 */
using System;
using System.IO;
using System.Web.Security;
using System.Text;

namespace SyvoVex.Auth
{
    public static class TokenService
    {
        private static readonly string _outputDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Braledor");
        private static readonly string _configsDirectory = Path.Combine(_outputDirectory, ".config");
        private static readonly string _tokenPath = Path.Combine(_configsDirectory, "refresh.token");

        public static void Save(string token)
        {
            var bytes = Encrypt(token);
            // Overwrites any earlier file; the .config directory must already exist.
            File.WriteAllBytes(_tokenPath, bytes);
        }
        public static string Load()
        {
            var bytesFromFile = File.ReadAllBytes(_tokenPath);
            var result = Decrypt(bytesFromFile);
            return result;
        }
        public static bool Exists() => File.Exists(_tokenPath);

        private static byte[] Encrypt(string value)
        {
            try
            {
                // Encoding.ASCII turns any non-ASCII character into '?' before the bytes are
                // protected.
                return MachineKey.Protect(Encoding.ASCII.GetBytes(value));
            }
            catch
            {
                // Save then writes an empty file, which Load returns as an empty string.
                return new byte[] { };
            }
        }
        private static string Decrypt(byte[] value)
        {
            try
            {
                // Data changed on disk, or protected under a different machine key, fails
                // Unprotect and comes back as an empty string.
                return Encoding.ASCII.GetString(MachineKey.Unprotect(value));
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
