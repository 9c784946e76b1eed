/*
 * Keeps the refresh token in the file at TokenPath, protected with an ASP.NET Core data protector
 * so the file holds ciphertext rather than the token. Save encrypts and then writes the bytes,
 * Load reads the bytes and then decrypts them, and Exists only checks that the file is there and
 * logs the answer. Encryption and decryption failures are logged and turned into an empty array or
 * an empty string rather than thrown.
 */
using Microsoft.AspNetCore.DataProtection;
using SyvoVex.Services;
using System;
using System.IO;
using System.Text;

namespace SyvoVex.Auth.TokenService
{
    /// <summary>
    /// TokenServiceNet48 for .NET 8: MachineKey is not there, so the token is protected with ASP.NET Core's data protection (its successor).
    /// </summary>
    public class TokenServiceNet8 : ITokenService
    {
        /// <summary>Constants.TokenPath (refresh-net80.token); set elsewhere where the registry gives no user data folder.</summary>
        public static string TokenPath { get; set; } = Constants.TokenPath;

        /// <summary>
        /// One protector is shared by every instance. Both the application name and the purpose
        /// string feed its keys, so data protected under other names won't unprotect here.
        /// </summary>
        private static readonly IDataProtector _protector = DataProtectionProvider.Create("SyvoVex.Auth").CreateProtector("RefreshToken");

        public void Save(string token)
        {
            // When encryption fails this writes a zero-length file, and Exists still reports that
            // file as present.
            File.WriteAllBytes(TokenPath, Encrypt(token));
        }

        public string Load()
        {
            // ReadAllBytes throws when the file is missing; only decryption errors are caught
            // below.
            var cypher = File.ReadAllBytes(TokenPath);
            return Decrypt(cypher);
        }

        public bool Exists()
        {
            var result = File.Exists(TokenPath);
            LoggerService.LogInfo($"Exists: Token file: {result}");

            return result;
        }

        private static byte[] Encrypt(string value)
        {
            try
            {
                // ASCII encoding turns any non-ASCII character into '?', so the token must be
                // plain ASCII to survive a round trip.
                var result = _protector.Protect(Encoding.ASCII.GetBytes(value));
                LoggerService.LogInfo($"Encrypt: success. Length: {result.Length}");

                return result;
            }
            catch (Exception exception)
            {
                LoggerService.LogInfo($"Encrypt: failed.");
                LoggerService.LogInfo(exception.Message);
                return new byte[0];
            }
        }

        private static string Decrypt(byte[] value)
        {
            try
            {
                // Unprotect throws on altered bytes, on an empty array or on bytes protected under
                // other keys; each of these ends as an empty string.
                var result = Encoding.ASCII.GetString(_protector.Unprotect(value));
                LoggerService.LogInfo($"Decrypt: success. Length: {result.Length}");

                return result;
            }
            catch (Exception exception)
            {
                LoggerService.LogInfo($"Decrypt: failed.");
                LoggerService.LogInfo(exception.Message);
                return string.Empty;
            }
        }
    }
}
