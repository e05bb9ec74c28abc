using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Domino;
using NordeLix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The hand-made DXL database in data/, and small DXL files that a test writes.</summary>
    internal static class Sample
    {
        internal static readonly string Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.dxl");

        internal static NotesDocument[] Documents(string path = null)
        {
            NotesDocumentCollection all = new NotesSession().GetDatabase(string.Empty, path ?? Path).AllDocuments;
            List<NotesDocument> documents = new List<NotesDocument>();
            for (NotesDocument document = all.GetFirstDocument(); document != null; document = all.GetNextDocument(document))
            {
                documents.Add(document);
            }
            return documents.ToArray();
        }

        /// <summary>A database of the given documents' items, each document given as its inner DXL.</summary>
        internal static string Write(params string[] documents)
        {
            string path = System.IO.Path.GetTempFileName();
            File.WriteAllText(path, "<database xmlns=\"http://www.lotus.com/dxl\">" + string.Concat(documents.Select(d => "<document>" + d + "</document>")) + "</database>");
            return path;
        }

        internal static string Item(string name, string value) => "<item name=\"" + name + "\">" + value + "</item>";

        internal static MailMessage Mail(MapiMessage message) => message.ToMailMessage(new MailConversionOptions());

        internal static byte[] Bytes(Attachment attachment) => ((MemoryStream)attachment.ContentStream).ToArray();

        internal static DateTime Local(int month, int day, int hour, int minute) => new DateTimeOffset(2026, month, day, hour, minute, 0, TimeSpan.FromHours(1)).LocalDateTime;
    }
}
