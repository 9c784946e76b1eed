/*
 * Stores one token string in a file at a fixed path, protected with MachineKey. Save encrypts the
 * token and then writes the whole file. Load reads the whole file back and decrypts it, and Exists
 * lets callers check for the file first.
 */
using ZenvatroPlugin.CommonComponents;
using System;
using System.IO;
using System.Text;
using System.Web.Security;

namespace SyvoVex.Auth.TokenService
{
    public class TokenServiceNet48 : ITokenService
    {
        /// <summary>
        /// Read once when the type is first used, so later changes to Constants.TokenPath are not
        /// seen.
        /// </summary>
        private static readonly string _tokenPath = Constants.TokenPath;

        public void Save(string token)
        {
            // Replaces any existing file, and writes an empty file if encryption fails.
            File.WriteAllBytes(_tokenPath, Encrypt(token));
        }

        public string Load()
        {
            // Throws if the file is missing, so check Exists first.
            var cypher = File.ReadAllBytes(_tokenPath);
            return Decrypt(cypher);
        }

        public bool Exists()
        {
            var result = File.Exists(_tokenPath);
            LoggerService.LogInfo($"Exists: Token file: {result}");

            return result;
        }

        private static byte[] Encrypt(string value)
        {
            try
            {
                // ASCII turns non-ASCII characters into '?', so such tokens do not round-trip.
                var result = MachineKey.Protect(Encoding.ASCII.GetBytes(value));
                LoggerService.LogInfo($"Encrypt: success. Length: {result.Length}");

                return result;
            }
            catch (Exception exception)
            {
                LoggerService.LogInfo($"Encrypt: failed.");
                LoggerService.LogInfo(exception.Message);
                // Failure is logged, not thrown.
                return new byte[0];
            }
        }

        private static string Decrypt(byte[] value)
        {
            try
            {
                var result = Encoding.ASCII.GetString(MachineKey.Unprotect(value));
                LoggerService.LogInfo($"Decrypt: success. Length: {result.Length}");

                return result;
            }
            catch (Exception exception)
            {
                LoggerService.LogInfo($"Decrypt: failed.");
                LoggerService.LogInfo(exception.Message);
                // Bytes that cannot be unprotected give an empty string instead of an exception.
                return string.Empty;
            }
        }
    }
}
