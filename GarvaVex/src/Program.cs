using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Aspose.Email.Exchange;
using Aspose.Email.Outlook;
using Domino;
using NordeLix;

namespace GarvaVex
{
    internal static class Program
    {
        /// <summary>
        /// GarvaVex.exe activate
        /// GarvaVex.exe database.dxl pst|eml|emlx|html|mhtml|rtf folder [naming convention] [from to]
        /// GarvaVex.exe database.dxl office mailbox user password [from to]
        /// Dates are yyyy-MM-dd; the date filter is on when both are given.
        /// </summary>
        [STAThread]
        internal static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length == 1 && args[0] == "activate")
            {
                Application.Run(new ActivateNow());
                return;
            }
            NotesSession session = new NotesSession();
            List<MapiMessage> messages = ConvertAll(new NSFUtility(session), session.GetDatabase(string.Empty, args[0]));
            string format = args[1];
            int fixedCount = format == "office" ? 5 : 3;
            string naming = (args.Length - fixedCount) % 2 == 1 ? args[fixedCount] : string.Empty;
            bool dateFilter = args.Length - fixedCount >= 2;
            DateTime from = dateFilter ? DateTime.ParseExact(args[args.Length - 2], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue;
            DateTime to = dateFilter ? DateTime.ParseExact(args[args.Length - 1], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MaxValue;
            using (SelectedExportProgress progress = format == "office"
                ? new SelectedExportProgress(EWSClient.GetEWSClient(args[2], args[3], args[4]), messages, naming, args[2], format, dateFilter, from, to)
                : new SelectedExportProgress(messages, naming, args[2], format, dateFilter, from, to))
            {
                progress.ShowDialog();
            }
        }

        /// <summary>Converts each document by its Form item.</summary>
        private static List<MapiMessage> ConvertAll(NSFUtility utility, NotesDatabase database)
        {
            List<MapiMessage> messages = new List<MapiMessage>();
            NotesDocumentCollection documents = database.AllDocuments;
            for (NotesDocument document = documents.GetFirstDocument(); document != null; document = documents.GetNextDocument(document))
            {
                switch (utility.DisplayString(document.GetItemValue("Form")))
                {
                    case "Memo":
                    case "Reply":
                        messages.Add(utility.ToMapiMessage(document));
                        break;
                    case "Appointment":
                        messages.Add(utility.ToMapiCalendar(document));
                        break;
                    case "Task":
                        messages.Add(utility.ToMapiTask(document));
                        break;
                    case "Person":
                    case "Contact":
                        messages.Add(utility.ToMapiContact(document));
                        break;
                    default:
                        messages.Add(utility.ToMapiNote(document));
                        break;
                }
            }
            return messages;
        }
    }
}
