// Stand-in for Aspose.Email's PST writer: no served package writes PST, so the file at the given
// path is plain text that holds the store's display name, each folder and every added message (MIME).
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Outlook;

namespace Aspose.Email.Outlook.Pst
{
    /// <summary>
    /// Create ignores the version and writes nothing: folders and messages collect in memory until
    /// Dispose writes the file, whereas Aspose's Create makes the PST file at once and AddMessage
    /// stores messages in it.
    /// </summary>
    public enum FileFormatVersion { Unicode }

    public enum StandardIpmFolder { Inbox }

    public class PersonalStorage : IDisposable
    {
        private readonly string path;
        private readonly List<FolderInfo> folders = new List<FolderInfo>();

        private PersonalStorage(string path) => this.path = path;

        public MessageStore Store { get; } = new MessageStore();

        public static PersonalStorage Create(string path, FileFormatVersion version) => new PersonalStorage(path);

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            FolderInfo info = new FolderInfo(name);
            folders.Add(info);
            return info;
        }

        /// <summary>Writes the file, with what was added so far.</summary>
        public void Dispose()
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine("Store: " + Store.DisplayName);
                foreach (FolderInfo folder in folders)
                {
                    writer.WriteLine("Folder: " + folder.Name);
                    foreach (string message in folder.Messages)
                    {
                        writer.WriteLine("Message: " + folder.Name);
                        writer.WriteLine(message);
                    }
                }
            }
        }
    }

    public class MessageStore
    {
        internal string DisplayName { get; private set; } = string.Empty;

        public void ChangeDisplayName(string name) => DisplayName = name;
    }

    public class FolderInfo
    {
        internal readonly List<string> Messages = new List<string>();

        internal FolderInfo(string name) => Name = name;

        internal string Name { get; }

        public void AddMessage(MapiMessage message)
        {
            MemoryStream mime = new MemoryStream();
            message.ToMailMessage(null).WriteTo(mime);
            Messages.Add(System.Text.Encoding.UTF8.GetString(mime.ToArray()));
        }
    }
}
