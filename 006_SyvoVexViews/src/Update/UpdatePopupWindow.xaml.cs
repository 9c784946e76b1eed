/*
 * Prepares a mail draft from a popup button: Button_Click_1 builds an HTML message, lets
 * SmtpClient write it as a file into a fresh folder under Constants.OutputDirectory, and rewrites
 * that file with the sender and recipient header values emptied. It then passes the file path to
 * ProcessHelper.StartProcess, copies DirectLink to the clipboard and closes the window. The other
 * two buttons only close the window.
 */
using System;
using SyvoVex.Services.Common;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using Clipboard = System.Windows.Clipboard;
using Constants = SyvoVex.Services.Constants;
using MessageBox = System.Windows.MessageBox;

namespace SyvoVex.Views.Update
{
    /// <summary>
    /// Interaction logic for UpdatePopupWindow.xaml
    /// </summary>
    public partial class UpdatePopupWindow
    {
        /// <summary>
        /// Settable link that Button_Click_1 puts on the clipboard after the draft file is written.
        /// </summary>
        public string DirectLink { get; set; } = "https://content.example/content/Braledor_Revit_README.html";
        /// <summary>
        /// Verbatim string, so each doubled quote is one quote in the HTML and &amp;amp; renders as
        /// an ampersand.
        /// </summary>
        private readonly string mailHtmlBody = @"
<html>
    <head></head>
    <body>
        <div>For your convenience, you can find the latest Braledor for Revit ReadMe &amp; Installation Guides below. <br /><br />
            <a href=""https://support.example/hc/en-us/articles/readme"">Braledor Revit README</a> <br />
            <a href = ""https://support.example/hc/en-us/articles/installation-guide"" > Braledor Revit Installation Guide</a><br /><br />
                Sincerely,<br />
                <b>Braledor for Revit Team</b>
        </div>
    </body>
</html>";
        public UpdatePopupWindow()
        {
            InitializeComponent();
            Common.WindowFrameHelper.CreateFrameToWindow(this, true); // Must be placed in constructor
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var mail = new MailMessage
            {
                From = new MailAddress("sender@mail.example", "Account2"),
                To = { new MailAddress("recipient@mail.example", "Account1") },
                Subject = "Braledor for Revit ReadMe & Installation Guides",
                Body = mailHtmlBody,
                IsBodyHtml = true,
                Priority = MailPriority.Normal
            };

            // Add a special is-unsent message header
            mail.Headers.Add("X-Unsent", "1");

            // A new GUID-named folder starts empty, so after Send the single file in it is the
            // message and First() below can pick it without matching names.
            var pickupDirectoryLocation = Path.Combine(Constants.OutputDirectory, Guid.NewGuid().ToString());
            Directory.CreateDirectory(pickupDirectoryLocation);
            // With SpecifiedPickupDirectory, Send writes the message as a file into the folder
            // instead of connecting to this host.
            var smtpClient = new SmtpClient("smtp-host.example")
            {
                DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
                PickupDirectoryLocation = pickupDirectoryLocation
            };
            smtpClient.Send(mail);
            var mailPath = Directory.GetFiles(pickupDirectoryLocation).First();
            var oriLines = File.ReadAllLines(mailPath);
            var newLines = new System.Collections.Generic.List<string>();
            foreach (var line in oriLines)
            {
                // Matching lines keep only their header name with an empty value; every other
                // line, the body included, is copied unchanged.
                if (line.StartsWith("X-Sender:")) newLines.Add("X-Sender:");
                else if (line.StartsWith("X-Receiver:")) newLines.Add("X-Receiver:");
                else if (line.StartsWith("From:")) newLines.Add("From:");
                else if (line.StartsWith("To:")) newLines.Add("To:");
                else newLines.Add(line);
            }
            // FileMode.Create truncates the existing file, so the rewritten lines replace the
            // original content.
            using (var writer = new StreamWriter(new FileStream(mailPath, FileMode.Create)))
            {
                foreach (var line in newLines)
                {
                    writer.WriteLine(line);
                }
            }
            // Runs after the writer is disposed, so the file is fully flushed before the path is
            // handed on.
            ProcessHelper.StartProcess(mailPath);
            Clipboard.SetDataObject(DirectLink);
            Close();
        }
        /// <summary>
        /// Closes without preparing a draft or touching the clipboard.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
