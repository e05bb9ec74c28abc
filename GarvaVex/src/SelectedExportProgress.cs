/*
 * Exports a list of MAPI messages on a worker thread that the form's Load handler starts, sending
 * them to one of three places: a new PST file, a folder in an Exchange mailbox reached through
 * Client, or one file per message in a chosen format. An optional inclusive day range skips
 * messages in every mode. The worker touches controls only through Invoke. For file export,
 * ExportMessage builds a base name from subject, sender and date by the naming convention, SaveAs
 * converts and writes it, and AppendFileNumberIfExists picks a name that is not yet taken.
 */
using Aspose.Email;
using Aspose.Email.Mail;
using Aspose.Email.Exchange;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace GarvaVex
{
    public partial class SelectedExportProgress : Form
    {
        /// <summary>
        /// Only the "office" branch of Export uses this; the first constructor leaves it null, so
        /// that format needs the second constructor or this property set first.
        /// </summary>
        public IEWSClient Client { get; set; }
        List<MapiMessage> Messages;
        private string DestinationPath;
        private string Format;
        private bool DateFilter;
        private DateTime From;
        private DateTime To;
        private string NamingConvention;
        Thread ExportingThread;
        /// <summary>
        /// Each of these is replaced with '-' in the subject and sender before they become part of
        /// a file name.
        /// </summary>
        char[] invalidFileNameChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '[', ']', '^', '`', '~' };

        public SelectedExportProgress(List<MapiMessage> messages, string name, string path, string format, bool datefilter, DateTime from, DateTime to)
        {
            InitializeComponent();
            Messages = messages;
            DestinationPath = path;
            NamingConvention = name;
            Format = format;
            DateFilter = datefilter;
            From = from;
            To = to;
        }

        public SelectedExportProgress(IEWSClient client, List<MapiMessage> messages, string name, string path, string format, bool datefilter, DateTime from, DateTime to)
        {
            InitializeComponent();
            Client = client;
            Messages = messages;
            DestinationPath = path;
            NamingConvention = name;
            Format = format;
            DateFilter = datefilter;
            From = from;
            To = to;
        }

        /// <summary>
        /// Runs on ExportingThread, not the UI thread, so every control change is marshalled
        /// through Invoke, which blocks until the UI thread has run it.
        /// </summary>
        private void Export()
        {
            Invoke(new MethodInvoker(() =>
            {
                progressBarExport.Value = 0;
                // Maximum counts every message, including those the date filter will skip, so the
                // bar may not fill in the loop; the final Invoke sets it to Maximum.
                progressBarExport.Maximum = Messages.Count;
            }));

            //Create the folder 
            Directory.CreateDirectory(DestinationPath);

            // Format is compared exactly: "pst" and "office" are special, and any other value goes
            // through ExportMessage and SaveAs.
            if (Format == "pst")
            {
                // The name carries the current long time with colons turned into dashes, so a
                // clock showing 14:05:09 gives "Converted_PST (14-05-09).pst" where the culture
                // writes time that way.
                using (var personalStorage = PersonalStorage.Create(DestinationPath + "/Converted_PST (" + System.DateTime.Now.ToLongTimeString().Replace(":", "-") + ").pst", FileFormatVersion.Unicode))
                {
                    #region "Outlook PST Exporting. Please keep this in-tact"
                    personalStorage.Store.ChangeDisplayName("MSG Files");
                    // All messages go into this one Inbox folder whatever folder they came from.
                    FolderInfo folder = personalStorage.CreatePredefinedFolder("Inbox", StandardIpmFolder.Inbox);

                    foreach (MapiMessage message in Messages)
                    {
                        // Only the date parts are compared and both ends count, so with From and
                        // To on the same day a message delivered at 23:59 that day is kept and one
                        // delivered next day is skipped.
                        if (DateFilter && !(message.DeliveryTime.Date >= From.Date && message.DeliveryTime.Date <= To.Date))
                        {
                            continue;
                        }
                        else
                        {
                            folder.AddMessage(message);
                            Invoke(new MethodInvoker(() =>
                            {
                                labelProgress.Text = "Adding Item : Inbox/" + message.Subject;
                                if (progressBarExport.Value < progressBarExport.Maximum)
                                {
                                    progressBarExport.Increment(1);
                                }
                            }));
                        }
                    }
                    #endregion
                }
            }
            else if (Format == "office")
            {
                // Create the ExchangeFolderInfo that represents the target folder 
                ExchangeFolderInfo targetFolderInfo = new ExchangeFolderInfo();

                //Create Account Folder in Given Exchange Account
                if (!Client.FolderExists(Client.MailboxInfo.RootUri, "SolmeFen", out targetFolderInfo))
                {
                    // FolderExists fills targetFolderInfo when the folder is found; only when it
                    // is absent is it created under the mailbox root.
                    targetFolderInfo = Client.CreateFolder(Client.MailboxInfo.RootUri, "SolmeFen");
                }

                //Append Messages to a created folder
                foreach (MapiMessage message in Messages)
                {
                    if (DateFilter && !(message.DeliveryTime.Date >= From.Date && message.DeliveryTime.Date <= To.Date))
                    {
                        continue;
                    }
                    else
                    {
                        //Call the method - AppendMessage and pass the source MailMessageobject as its parameter.
                        Client.AppendMessage(targetFolderInfo.Uri, message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true }));
                        Invoke(new MethodInvoker(() =>
                        {
                            labelProgress.Text = "Adding Item : Inbox/" + message.Subject;
                            if (progressBarExport.Value < progressBarExport.Maximum)
                            {
                                progressBarExport.Increment(1);
                            }
                        }));
                    }
                }
            }
            else
            {
                foreach (MapiMessage message in Messages)
                {
                    if (DateFilter && !(message.DeliveryTime.Date >= From.Date && message.DeliveryTime.Date <= To.Date))
                    {
                        continue;
                    }
                    else
                    {
                        ExportMessage(message);
                        Invoke(new MethodInvoker(() =>
                        {
                            labelProgress.Text = "Adding Item : Inbox/" + message.Subject;
                            if (progressBarExport.Value < progressBarExport.Maximum)
                            {
                                progressBarExport.Increment(1);
                            }
                        }));
                    }
                }
            }

            // If the form was opened with ShowDialog, setting DialogResult here closes it and
            // returns OK to the caller.
            Invoke(new MethodInvoker(() =>
            {
                progressBarExport.Value = progressBarExport.Maximum;
                labelProgress.Text = "[ Export Completed.. ]";
                DialogResult = DialogResult.OK;
            }));
        }

        /// <summary>
        /// Shows the message's details, then builds the path and saves. Any exception is swallowed,
        /// so a failing message is skipped without a notice and the loop in Export carries on and
        /// still advances the bar.
        /// </summary>
        private void ExportMessage(MapiMessage message)
        {
            Invoke(new MethodInvoker(() =>
            {
                labelProgress.Text = "[ Exporting Into " + Format + " ]";
                labelDate.Text = message.DeliveryTime.ToLongDateString();
                labelFrom.Text = (message.SenderName + " < " + message.SenderEmailAddress + " > ");
                labelSubject.Text = message.Subject;
            }));

            try
            {
                // Subjects longer than 25 characters are cut to their first 24; one of exactly 25
                // is kept whole, so a 30-character subject gives 24 and a 25-character one gives
                // 25.
                string subject = message.Subject?.Length > 25 ? message.Subject.Substring(0, 24) : message.Subject;
                // A null or empty subject gets a fixed placeholder; it is not scrubbed, as it
                // holds none of the invalid characters.
                if (subject == "" || subject == null)
                {
                    subject = "(no subject)";
                }
                else
                {
                    foreach (char c in invalidFileNameChars)
                    {
                        subject = subject.Replace(c, '-');
                    }
                }

                // A missing sender becomes empty, so sender-first names then start with "-".
                string sender = message.SentRepresentingName ?? string.Empty;
                foreach (char ch in invalidFileNameChars)
                {
                    sender = sender.Replace(ch, '-');
                }

                // The convention string must match a case label exactly; anything else, including
                // null, falls to the default pattern.
                switch (NamingConvention)
                {
                    case "Subject":
                        SaveAs(message, DestinationPath + "/" + subject, Format);
                        break;
                    case "Subject+Date(YYYY-MM-DD)":
                        // The "s" format is the sortable yyyy-MM-ddTHH:mm:ss, so its first 10
                        // characters are the yyyy-MM-dd date on its own.
                        SaveAs(message, DestinationPath + "/" + (subject + " (" + message.DeliveryTime.ToString("s").Substring(0, 10) + ")").Replace(":", "-"), Format);
                        break;
                    case "Subject+Date(DD-MM-YYYY)":
                        // The date is day, month, year with dashes, whatever the culture; the
                        // Replace after it turns any colon into a dash.
                        SaveAs(message, DestinationPath + "/" + (subject + " (" + message.DeliveryTime.ToString("dd-MM-yyyy") + ")").Replace(":", "-"), Format);
                        break;
                    case "Date(YYYY-MM-DD)+Subject":
                        // Names in the date-first patterns begin with a space before the opening
                        // parenthesis, as in " (yyyy-MM-dd) subject".
                        SaveAs(message, DestinationPath + "/" + (" (" + message.DeliveryTime.ToString("s").Substring(0, 10) + ") " + subject).Replace(":", "-"), Format);
                        break;
                    case "From+Subject+Date(DD-MM-YYYY)":
                        SaveAs(message, DestinationPath + "/" + (sender + "-" + subject + " (" + message.DeliveryTime.ToString("dd-MM-yyyy") + ")").Replace(":", "-"), Format);
                        break;
                    case "From+Subject+Date(YYYY-MM-DD)":
                        SaveAs(message, DestinationPath + "/" + (sender + "-" + subject + " (" + message.DeliveryTime.ToString("s").Substring(0, 10) + ")").Replace(":", "-"), Format);
                        break;
                    case "Date(DD-MM-YYYY)+From+Subject":
                        SaveAs(message, DestinationPath + "/" + (" (" + message.DeliveryTime.ToString("dd-MM-yyyy") + ") " + sender + "-" + subject).Replace(":", "-"), Format);
                        break;
                    case "Date(YYYY-MM-DD)+From+Subject":
                        SaveAs(message, DestinationPath + "/" + (" (" + message.DeliveryTime.ToString("s").Substring(0, 10) + ") " + sender + "-" + subject).Replace(":", "-"), Format);
                        break;
                    default:
                        // The culture's short date is used here with slashes turned into dashes,
                        // so the order of day, month and year depends on the machine's culture.
                        SaveAs(message, DestinationPath + "/" + (subject + " (" + message.DeliveryTime.ToString("d").Replace('/', '-') + ")").Replace(":", "-"), Format);
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Converts the message to a MailMessage with TNEF conversion, adds the extension for the
        /// format, and writes it under a name AppendFileNumberIfExists has checked is free. Unknown
        /// formats are saved as .eml.
        /// </summary>
        private void SaveAs(MapiMessage message, string path, string Format)
        {
            MailMessage mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });

            switch (Format)
            {
                case "emlx":
                    mailMessage.Save(AppendFileNumberIfExists((path + ".emlx"), ".emlx"), new EmlSaveOptions(MailMessageSaveType.EmlxFormat));
                    break;
                case "eml":
                    mailMessage.Save(AppendFileNumberIfExists(path + ".eml", ".eml"), SaveOptions.DefaultEml);
                    break;
                case "html":
                    mailMessage.Save(AppendFileNumberIfExists(path + ".html", ".html"), SaveOptions.DefaultHtml);
                    break;
                case "mhtml":
                    mailMessage.Save(AppendFileNumberIfExists(path + ".mhtml", ".mhtml"), SaveOptions.DefaultMhtml);
                    break;
                case "rtf":
                    // FileMode.Create would overwrite, but the name passed in has already been
                    // checked to be unused.
                    using (FileStream file = new FileStream(AppendFileNumberIfExists(path + ".rtf", ".rtf"), FileMode.Create))
                    using (TextWriter tw = new StreamWriter(file))
                    {
                        // The body text becomes an RTF document: backslashes and braces are
                        // escaped, line breaks become paragraphs, and characters beyond ASCII
                        // become Unicode escapes.
                        string text = Regex.Replace((mailMessage.Body ?? string.Empty).Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}"), @"\r?\n", @"\par ");
                        tw.Write(@"{\rtf1\ansi " + Regex.Replace(text, @"[^\x00-\x7F]", m => @"\u" + (short)m.Value[0] + "?") + "}");
                        tw.Flush();
                    }
                    break;
                default:
                    mailMessage.Save(AppendFileNumberIfExists(path + ".eml", ".eml"), SaveOptions.DefaultEml);
                    break;
            }
        }

        /// <summary>
        /// Returns the path unchanged when no file exists there. Otherwise it takes a trailing
        /// "(n)" count from the name and tries n+1, n+2 and on until a path is free. "Report.eml"
        /// gives "Report (1).eml" and then "Report (2).eml"; for an existing "Report (1).eml" the
        /// count is removed but the space before it stays, so no second space is added and the
        /// result is "Report (2).eml". An empty ext keeps the file's own extension.
        /// </summary>
        private string AppendFileNumberIfExists(string file, string ext)
        {
            if (File.Exists(file))
            {
                string directory = Path.GetDirectoryName(file);
                string fileName = Path.GetFileNameWithoutExtension(file);
                string extension = String.Empty;
                if (ext == String.Empty)
                {
                    extension = Path.GetExtension(file);
                }
                else
                {
                    extension = ext;
                }
                int fileCount = 0;

                Regex endsInFileCount = new Regex(@"\(([0-9]+)\)$");
                Match match = endsInFileCount.Match(fileName);
                string spaceBeforeCount = " ";
                if (match.Success)
                {
                    spaceBeforeCount = string.Empty;
                    string fileCountText = match.Groups[1].Captures[0].Value;
                    fileCount = int.Parse(fileCountText);
                    fileName = fileName.Replace("(" + fileCountText + ")", "");
                }
                // Loops until File.Exists is false, so the result does not exist when this check
                // runs.
                do
                {
                    fileCount++;
                    file = Path.Combine(directory, String.Format("{0}{3}({1}){2}", fileName, fileCount, extension, spaceBeforeCount));
                }
                while (File.Exists(file));
            }
            return file;
        }

        /// <summary>
        /// Aborts the worker wherever it is, reports the abort and closes the form.
        /// </summary>
        private void BtnAbort_Click(object sender, EventArgs e)
        {
            ExportingThread.Abort();
            MessageBox.Show("Process Aborted!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }

        private void SelectedExportProgress_Load(object sender, EventArgs e)
        {
            // Starting the worker in Load rather than the constructor means the form's handle
            // exists before the worker's first Invoke.
            ExportingThread = new Thread(Export);
            ExportingThread.Start();
        }
    }
}
