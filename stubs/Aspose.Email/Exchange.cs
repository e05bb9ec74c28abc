// Replacement for Aspose.Email's Exchange types. The Exchange mailbox is a server that can't be had:
// EWSClient's stand-in mailbox is a folder on this machine named by the mailbox address; its folders
// are sub-folders, and an appended message is an .eml file in one.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Mail;

namespace Aspose.Email.Exchange
{
    public enum ExchangeTaskStatus { NotStarted, WaitingOnOthers }

    public class ExchangeTask
    {
        public string Subject { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public ExchangeTaskStatus Status { get; set; }

        public List<Attachment> Attachments { get; } = new List<Attachment>();
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }
    }

    public class ExchangeMailboxInfo
    {
        public string RootUri { get; internal set; }
    }

    public interface IEWSClient
    {
        ExchangeMailboxInfo MailboxInfo { get; }

        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folder);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        string AppendMessage(string folderUri, MailMessage message);
    }

    public static class EWSClient
    {
        /// <summary>The user and password are not checked: the stand-in mailbox is a local folder.</summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password) => new FolderMailbox(mailboxUri);

        private class FolderMailbox : IEWSClient
        {
            public FolderMailbox(string mailbox)
            {
                MailboxInfo = new ExchangeMailboxInfo { RootUri = Directory.CreateDirectory(mailbox).FullName };
            }

            public ExchangeMailboxInfo MailboxInfo { get; }

            public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folder)
            {
                string path = Path.Combine(parentFolderUri, folderName);
                folder = Directory.Exists(path) ? new ExchangeFolderInfo { Uri = path } : null;
                return folder != null;
            }

            public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName) =>
                new ExchangeFolderInfo { Uri = Directory.CreateDirectory(Path.Combine(parentFolderUri, folderName)).FullName };

            public string AppendMessage(string folderUri, MailMessage message)
            {
                string path = Path.Combine(folderUri, Guid.NewGuid().ToString("N") + ".eml");
                using (FileStream file = File.Create(path))
                {
                    message.WriteTo(file);
                }
                return path;
            }
        }
    }
}
