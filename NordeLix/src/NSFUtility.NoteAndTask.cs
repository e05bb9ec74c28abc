/*
 * Converts Domino documents into Aspose.Email Outlook objects: a note or task is saved as MSG and
 * reloaded as a MapiMessage, or a task becomes an ExchangeTask. Each converter scans the
 * document's items once and copies fields whose item names match entries from Strings.Get. When
 * the document reports embedded objects, it then extracts every attachment named in one item
 * through a temporary file from TempAttachmentPath. DisplayString formats multi-value items, and
 * the last helpers decode Base64 as UTF-8 and rewrite text by a pattern from Strings.Get.
 */
namespace NordeLix
{
    using Aspose.Email.Exchange;
    using Domino;
    using System;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    public partial class NSFUtility
    {
        /// <summary>
        /// Builds a MapiNote from the document's items and returns it re-read as a MapiMessage, so
        /// callers get the same type as ToMapiTask.
        /// </summary>
        public Aspose.Email.Outlook.MapiMessage ToMapiNote(NotesDocument Mail)
        {
            Aspose.Email.Outlook.MapiNote note = new Aspose.Email.Outlook.MapiNote();
            Array items = (Array)Mail.Items;
            // The checks are separate ifs, not else-ifs, so each item is tested against every
            // name, and a later matching item overwrites an earlier one.
            for (int i = 0; i < items.Length; i++)
            {
                NotesItem item = (NotesItem)items.GetValue(i);
                if (item.Name == Strings.Get(-157314300))
                {
                    note.Subject = item.Text;
                }
                if (item.Name == Strings.Get(-157313959))
                {
                    // Convert.ToDateTime parses with the current culture and throws
                    // FormatException on text it cannot read, which aborts the whole conversion.
                    note.CreationDate = Convert.ToDateTime(item.Text);
                }
                // Either of two item names fills the body; if both are present, whichever comes
                // later in Items wins.
                if ((item.Name == Strings.Get(-157312701)) || (item.Name == Strings.Get(-157314860)))
                {
                    note.Body = item.Text;
                }
                if (item.Name == Strings.Get(-157314011))
                {
                    // DisplayString keeps only the first value of a multi-value item and returns
                    // the Strings.Get fallback when Values is null.
                    note.Categories[1] = DisplayString(item.Values);
                }
            }
            // Attachments are collected only when HasEmbedded is true. Each value of the matching
            // item is an attachment name passed to GetAttachment.
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals(Strings.Get(-157311283)))
                    {
                        object[] values = (object[])item.Values;
                        for (int j = 0; j < values.Length; j++)
                        {
                            // The attachment is written to disk, read back as bytes and deleted,
                            // so the note holds its own copy and no temp file remains after a
                            // successful pass.
                            string tempFile = TempAttachmentPath(Mail.GetAttachment(values[j].ToString()).Name);
                            Mail.GetAttachment(values[j].ToString()).ExtractFile(tempFile);
                            note.Attachments.Add(Mail.GetAttachment(values[j].ToString()).Name, File.ReadAllBytes(tempFile));
                            File.Delete(tempFile);
                        }
                    }
                }
            }
            MemoryStream stream = new MemoryStream();
            note.Save(stream, Aspose.Email.Outlook.NoteSaveFormat.Msg);
            // Save leaves the stream positioned at its end; rewinding lets FromStream read the MSG
            // from its first byte.
            stream.Position = 0;
            return Aspose.Email.Outlook.MapiMessage.FromStream(stream);
        }

        /// <summary>
        /// Same two-pass scheme as ToMapiNote, filling task fields instead and saving in the task
        /// MSG format.
        /// </summary>
        public Aspose.Email.Outlook.MapiMessage ToMapiTask(NotesDocument Mail)
        {
            Aspose.Email.Outlook.MapiTask task = new Aspose.Email.Outlook.MapiTask();
            Array items = (Array)Mail.Items;
            for (int i = 0; i < items.Length; i++)
            {
                NotesItem item = (NotesItem)items.GetValue(i);
                if (item.Name == Strings.Get(-157314300))
                {
                    task.Subject = item.Text;
                }
                if (item.Name == Strings.Get(-157313971))
                {
                    task.StartDate = Convert.ToDateTime(item.Text);
                }
                if (item.Name == Strings.Get(-157313996))
                {
                    task.DueDate = Convert.ToDateTime(item.Text);
                }
                // Only the item's presence matters: any value sets the status to InProgress.
                if (item.Name == Strings.Get(-157314042))
                {
                    task.Status = Aspose.Email.Outlook.MapiTaskStatus.InProgress;
                }
                if (item.Name == Strings.Get(-157312701))
                {
                    task.Body = item.Text;
                }
                if (item.Name == Strings.Get(-157314011))
                {
                    // Unlike the note, the category comes from item.Text rather than the first
                    // value, and goes to index 0.
                    task.Categories[0] = item.Text;
                }
                if (item.Name == Strings.Get(-157314021))
                {
                    task.DateCompleted = Convert.ToDateTime(item.Text);
                }
            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals(Strings.Get(-157311283)))
                    {
                        object[] values = (object[])item.Values;
                        for (int j = 0; j < values.Length; j++)
                        {
                            string tempFile = TempAttachmentPath(Mail.GetAttachment(values[j].ToString()).Name);
                            Mail.GetAttachment(values[j].ToString()).ExtractFile(tempFile);
                            task.Attachments.Add(Mail.GetAttachment(values[j].ToString()).Name, File.ReadAllBytes(tempFile));
                            File.Delete(tempFile);
                        }
                    }
                }
            }
            MemoryStream stream = new MemoryStream();
            task.Save(stream, Aspose.Email.Outlook.TaskSaveFormat.Msg);
            stream.Position = 0;
            return Aspose.Email.Outlook.MapiMessage.FromStream(stream);
        }

        /// <summary>
        /// Fills a MapiTask as ToMapiTask does, then copies part of it into an ExchangeTask, which
        /// is returned instead of an MSG message.
        /// </summary>
        public ExchangeTask ToMapiETask(NotesDocument Mail)
        {
            Aspose.Email.Outlook.MapiTask task = new Aspose.Email.Outlook.MapiTask();
            Array items = (Array)Mail.Items;
            for (int i = 0; i < items.Length; i++)
            {
                NotesItem item = (NotesItem)items.GetValue(i);
                if (item.Name == Strings.Get(-157314300))
                {
                    task.Subject = item.Text;
                }
                if (item.Name == Strings.Get(-157313971))
                {
                    task.StartDate = Convert.ToDateTime(item.Text);
                }
                if (item.Name == Strings.Get(-157313996))
                {
                    task.DueDate = Convert.ToDateTime(item.Text);
                }
                if (item.Name == Strings.Get(-157314042))
                {
                    task.Status = Aspose.Email.Outlook.MapiTaskStatus.InProgress;
                }
                if (item.Name == Strings.Get(-157312701))
                {
                    task.Body = item.Text;
                }
                if (item.Name == Strings.Get(-157314011))
                {
                    task.Categories[0] = item.Text;
                }
                if (item.Name == Strings.Get(-157314021))
                {
                    task.DateCompleted = Convert.ToDateTime(item.Text);
                    // Presence of the completion item also marks the message with the submit flag,
                    // on top of setting the date.
                    task.SetMessageFlags(Aspose.Email.Outlook.MapiMessageFlags.MSGFLAG_SUBMIT);
                }
            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals(Strings.Get(-157311283)))
                    {
                        object[] values = (object[])item.Values;
                        for (int j = 0; j < values.Length; j++)
                        {
                            string tempFile = TempAttachmentPath(Mail.GetAttachment(values[j].ToString()).Name);
                            Mail.GetAttachment(values[j].ToString()).ExtractFile(tempFile);
                            task.Attachments.Add(Mail.GetAttachment(values[j].ToString()).Name, File.ReadAllBytes(tempFile));
                            File.Delete(tempFile);
                        }
                    }
                }
            }
            // Only subject, start and due dates and attachments are copied across, and the status
            // is always set to WaitingOnOthers whatever the item scan found.
            ExchangeTask exchangeTask = new ExchangeTask();
            exchangeTask.Subject = task.Subject;
            exchangeTask.StartDate = task.StartDate;
            exchangeTask.DueDate = task.DueDate;
            exchangeTask.Status = ExchangeTaskStatus.WaitingOnOthers;
            foreach (Aspose.Email.Outlook.MapiAttachment attachment in task.Attachments)
            {
                // Each attachment gets a new MemoryStream over its Content bytes, named by its
                // display name.
                exchangeTask.Attachments.Add(new Aspose.Email.Mail.Attachment(new MemoryStream(attachment.Content), attachment.DisplayName));
            }
            return exchangeTask;
        }

        /// <summary>
        /// Returns the first element of a Values array, or the Strings.Get fallback on null. An
        /// empty array or a non-object[] value throws.
        /// </summary>
        public string DisplayString(object obj)
        {
            if (obj == null)
            {
                return Strings.Get(-157313821);
            }
            return ((object[])obj)[0].ToString();
        }

        /// <summary>
        /// Like DisplayString but picks element i. An index beyond the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string DisplayStringByIndex(object o, int i)
        {
            if (o == null)
            {
                return Strings.Get(-157313821);
            }
            return ((object[])o)[i].ToString();
        }

        /// <summary>
        /// Keeps only the file-name part of an attachment name so extraction stays in the temp
        /// directory. For example, C:\docs\a.pdf gives a.pdf, while ".." trims to length 0 and gets
        /// a random name instead.
        /// </summary>
        private static string TempAttachmentPath(string name)
        {
            string fileName = Path.GetFileName(name);
            if (string.IsNullOrEmpty(fileName) || fileName.Trim('.', ' ').Length == 0)
            {
                fileName = Path.GetRandomFileName();
            }
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        /// <summary>
        /// Throws FormatException for input that is not valid Base64. Decoded bytes are read as
        /// UTF-8.
        /// </summary>
        private string base64Decode(string s)
        {
            byte[] bytes = Convert.FromBase64String(s);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Replaces every case-insensitive match of the pattern, then does one plain string
        /// replacement on the result. The Regex is rebuilt on every call.
        /// </summary>
        private string StripHTML(string s)
        {
            Regex regex = new Regex(Strings.Get(-157313802), RegexOptions.IgnoreCase);
            return regex.Replace(s, Strings.Get(-157313674)).Replace(Strings.Get(-157313767), Strings.Get(-157313559));
        }
    }
}
