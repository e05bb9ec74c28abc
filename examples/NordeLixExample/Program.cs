using System;
using System.Linq;
using Aspose.Email;
using Aspose.Email.Exchange;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Domino;
using NordeLix;

namespace NordeLixExample
{
    /// <summary>
    /// Runs one NSFUtility call on each document of a DXL database, through the Notes stand-in, and
    /// prints what came back. Usage: NordeLixExample.exe database.dxl ToMapiMessage|ToMapiContact|
    /// ToMapiCalendar|ToCalendar|ToMapiNote|ToMapiTask|ToMapiETask
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            NotesSession session = new NotesSession();
            NSFUtility utility = new NSFUtility(session);
            NotesDocumentCollection documents = session.GetDatabase(string.Empty, args[0]).AllDocuments;
            for (NotesDocument document = documents.GetFirstDocument(); document != null; document = documents.GetNextDocument(document))
            {
                Console.WriteLine("Document " + document.UniversalID);
                try
                {
                    switch (args[1])
                    {
                        case "ToMapiMessage": Print(utility.ToMapiMessage(document)); break;
                        case "ToMapiContact": Print(utility.ToMapiContact(document)); break;
                        case "ToMapiCalendar": Print(utility.ToMapiCalendar(document)); break;
                        case "ToMapiNote": Print(utility.ToMapiNote(document)); break;
                        case "ToMapiTask": Print(utility.ToMapiTask(document)); break;
                        case "ToCalendar": Print(utility.ToCalendar(document)); break;
                        case "ToMapiETask": Print(utility.ToMapiETask(document)); break;
                        default: throw new ArgumentException("Unknown call: " + args[1]);
                    }
                }
                catch (Exception e) when (!(e is ArgumentException))
                {
                    // A call made on a document of another kind fails on the items it lacks.
                    Console.WriteLine("  " + args[1] + " failed: " + e.Message);
                }
            }
        }

        private static void Print(MapiMessage message)
        {
            MailMessage mail = message.ToMailMessage(new MailConversionOptions());
            Line("Subject", message.Subject);
            Line("Sender", message.SenderName);
            Line("Sender address", message.SenderEmailAddress);
            Line("To", mail.To);
            Line("CC", mail.CC);
            Line("Date", message.DeliveryTime);
            foreach (var field in mail.Headers)
            {
                Line(field.Key.Substring("X-Item-".Length), field.Value);
            }
            Line("Body", mail.Body);
            Line("Attachments", string.Join(", ", mail.Attachments.Select(a => a.Name)));
        }

        private static void Print(MapiCalendar calendar)
        {
            Line("Subject", calendar.Subject);
            Line("Location", calendar.Location);
            Line("Start", calendar.StartDate);
            Line("End", calendar.EndDate);
            Line("Body", calendar.Body);
            Line("Attachments", string.Join(", ", calendar.Attachments.Select(a => a.DisplayName)));
        }

        private static void Print(ExchangeTask task)
        {
            Line("Subject", task.Subject);
            Line("Start", task.StartDate);
            Line("Due", task.DueDate);
            Line("Status", task.Status);
            Line("Attachments", string.Join(", ", task.Attachments.Select(a => a.Name)));
        }

        /// <summary>Prints a field that is set.</summary>
        private static void Line(string name, object value)
        {
            if (value != null && !(value is DateTime time && time == default(DateTime)) && value.ToString().Trim().Length > 0)
            {
                Console.WriteLine("  " + name + ": " + value.ToString().Trim());
            }
        }
    }
}
