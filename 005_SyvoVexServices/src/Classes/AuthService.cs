/*
 * The add-in's side of the sign-in. The sign-in itself runs in its own program, SyvoVex.Auth
 * (installed under common application data, SyvoVex\Auth, where that program also looks for its
 * assemblies): this class starts it with "--silent" (refresh token only, no window, App.ExecuteSilently)
 * or "--logout" (App.IsLogout), and reads what it prints on its standard output for a calling
 * process (App.OutputTokenToIOStream): the sign-in result as JSON, or nothing when no one signed in.
 * The add-in does not reference that program, which references this one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SyvoVex.Services.Abstract;
using ZenvatroPlugin.Application.API.Abstract.Auth;

namespace SyvoVex.Services.Classes
{
    public class AuthService : IAuthService
    {
        private static readonly string AuthProgramPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SyvoVex", "Auth", "SyvoVex.Auth.exe");

        public Action LogoutCallback { get; set; }
        public TokenReceivedCallback LoginCallback { get; set; }

        /// <summary>
        /// Runs the sign-in in the background and hands its result (null when it failed) to LoginCallback.
        /// </summary>
        public void StartLogin(bool executeSilently)
        {
            Task.Run(() => LoginCallback?.Invoke(RunAuthProgram(executeSilently ? "--silent" : string.Empty)));
        }

        public LoginResult LoginWithRefreshToken() => RunAuthProgram("--silent");

        public bool Logout()
        {
            var loggedOut = RunAuthProgram("--logout", out _);
            LogoutCallback?.Invoke();
            return loggedOut;
        }

        private static LoginResult RunAuthProgram(string arguments) =>
            RunAuthProgram(arguments, out var output) && !string.IsNullOrWhiteSpace(output) ? JsonConvert.DeserializeObject<LoginResult>(output) : null;

        private static bool RunAuthProgram(string arguments, out string output)
        {
            output = null;
            try
            {
                using var process = Process.Start(new ProcessStartInfo(AuthProgramPath, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                });
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return false;
            }
        }
    }
}
