/*
 * Decides whether to show a survey prompt by reading a JSON file that stores, per task key, the
 * date the survey was last accepted, and opens the survey URL if the user accepts.
 * CaptureSurveyDataInitialize shows the dialog when the file is missing, cannot be read or parsed,
 * lacks the key, or holds a date older than the frequency. Accepting writes the current date for
 * the key back to the file before navigating. DoNotShowAgain is copied from the dialog's control
 * once ShowDialog returns.
 */
using Newtonsoft.Json;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace SyvoVex.Views.Models
{
    public class CaptureSurvey
    {
        private string _url;
        private readonly string _path;
        private readonly string _key;
        /// <summary>
        /// Counted in whole days and compared strictly: with 30, a date 31 days old shows the
        /// dialog but one exactly 30 days old does not.
        /// </summary>
        private readonly int _frequency;
        public bool DoNotShowAgain { get; set; }
        public CaptureSurvey(string url, string path, string key, int frequency)
        {
            _url = url;
            _path = path;
            _key = key;
            _frequency = frequency;
        }
        public void CaptureSurveyDataInitialize()
        {
            int datediff = 0;
            bool showDialog = false;
            if (!File.Exists(_path))
            {
                // No file yet, so the survey button will create one from scratch.
                InvokeCaptureSurveyDialog(false);
                return;
            }
            try
            {
                var content = File.ReadAllText(_path);
                var template = JsonConvert.DeserializeObject<ConfigTemplate>(content);
                var info = template.UserInfo.FirstOrDefault(item => item.TypeOfTask.Equals(_key));
                // A missing key leaves datediff at 0, so only this flag makes the dialog appear.
                if (info == null) showDialog = true;
                else 
                {
                    var oldDate = info.Date;
                    datediff = DateTime.Now.Subtract(oldDate).Days;
                }

                if (datediff > _frequency)
                {
                    showDialog = true;
                }
            }
            catch
            {
                // Any failure here, such as malformed JSON or a null template, UserInfo or
                // TypeOfTask, passes error as true. Accepting then overwrites the file with a
                // single entry for this key and drops all other entries.
                InvokeCaptureSurveyDialog(true);
                return;
            }
            if (showDialog) InvokeCaptureSurveyDialog(false);
        }
        private void InvokeCaptureSurveyDialog(bool error)
        {
            var control = new CaptureSurveyUserControl();
            // Runs only for the survey button. Closing with the left button records no date, so
            // the prompt appears again on the next check.
            void RightCommand(object objArg) {
                if(!File.Exists(_path)|| error)
                {
                    var info = new ConfigData()
                    {
                        Date = DateTime.Now,
                        TypeOfTask = _key
                    };
                    var template = new ConfigTemplate();
                    template.UserInfo = new List<ConfigData>() { info };
                    var content = JsonConvert.SerializeObject(template, Formatting.Indented);
                    File.WriteAllText(_path, content);
                }

                else
                {
                    var content = File.ReadAllText(_path);
                    var template = JsonConvert.DeserializeObject<ConfigTemplate>(content);
                    var list = template.UserInfo;
                    // Appends a new entry when the key is absent and keeps the entries already
                    // stored for other keys.
                    if (!list.Any(data => data.TypeOfTask.Equals(_key)))
                    {
                        var info = new ConfigData()
                        {
                            Date = DateTime.Now,
                            TypeOfTask = _key
                        };
                        template.UserInfo.Add(info);
                        var contentJson = JsonConvert.SerializeObject(template, Formatting.Indented);
                        File.WriteAllText(_path, contentJson);

                    }
                    else
                    {
                        // Updates the existing entry's date in place, so the rest of the list is
                        // written back unchanged.
                        list.FirstOrDefault(data => data.TypeOfTask.Equals(_key)).Date = DateTime.Now;
                        var contentJson = JsonConvert.SerializeObject(template, Formatting.Indented);
                        File.WriteAllText(_path, contentJson);
                    }
                }



                try
                {
                    ProcessHelper.NavigateByUrl(_url);
                }
                catch
                {
                    // Fallback used when the helper throws: it opens the URL through the
                    // platform's shell. On other platforms the exception is rethrown and the
                    // window stays open.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_url) { UseShellExecute = true });
                    }
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                        System.Diagnostics.Process.Start("xdg-open", _url);
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                        System.Diagnostics.Process.Start("open", _url);
                    else
                        throw;
                }

                (objArg as System.Windows.Window)?.Close();
            }
            void LeftCommand(object objArg) => (objArg as System.Windows.Window)?.Close();

            var viewModel = new ZenvatroMessageWindowViewModel()
            {
                RightButtonText = "   SURVEY   ",
                LeftButtonText = "CLOSE",
                Header = "Before You Go",
                Content = control,
                LeftButtonCommand = new Command(o => LeftCommand(o), null),
                RightButtonCommand = new Command(o => RightCommand(o), null),
            };
            ZenvatroMessageWindow.ShowDialog(viewModel);
            // Read after ShowDialog returns, so it holds the checkbox state as the user left it,
            // whichever button was pressed.
            DoNotShowAgain = control.DoNotShowAgain;
        }
    }
}
