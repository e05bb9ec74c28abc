/*
 * Converts a Domino Notes document into an Aspose MAPI calendar item. Body, location, subject and
 * times are copied field by field, and each read is wrapped so that a failing field is skipped. If
 * no start date comes through, the times are read again from item values; for entries with an
 * empty ApptUnid, the shared eventCount table, keyed by subject plus attendees, tracks repeats and
 * passes their count to AddDays. Meeting status and required attendees are then folded into the
 * subject and body as HTML, and embedded $FILE attachments are copied in through temporary files
 * whose paths GetTempFilePath keeps inside the temp directory.
 */
using System;

namespace NordeLix
{
    public partial class NSFUtility
    {
        public Aspose.Email.Outlook.MapiCalendar ToCalendar(Domino.NotesDocument Mail)
        {
            Aspose.Email.Outlook.MapiCalendar Calendar = new Aspose.Email.Outlook.MapiCalendar();

            // Each of these try blocks swallows any exception, so a missing or unreadable item
            // leaves that property at its existing value and conversion carries on.
            try
            {
                Calendar.Body = Mail.GetFirstItem("Body").Text;
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }

            try
            {
                Calendar.Location = DisplayString(Mail.GetItemValue("Location"));
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }

            try
            {
                Calendar.Subject = Mail.GetFirstItem("Subject").Text;
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }

            try
            {
                // If the text cannot be parsed, StartDate keeps its existing value, which the
                // default-date check further down picks up.
                Calendar.StartDate = Convert.ToDateTime(Mail.GetFirstItem("StartDateTime").Text);
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }

            try
            {
                Calendar.EndDate = Convert.ToDateTime(Mail.GetFirstItem("EndDateTime").Text);
                // The flag is set only when EndDate parsed, since both lines share one try block.
                Calendar.SetMessageFlags(Aspose.Email.Outlook.MapiMessageFlags.MSGFLAG_SUBMIT);
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }

            // A StartDate equal to new DateTime() is taken as no start date being set. The cast
            // and conversions in this branch are not wrapped, so a failure here ends ToCalendar
            // with an exception.
            if (Calendar.StartDate == new DateTime())
            {
                String attendeesKey = String.Empty;
                object[] attendees = (object[])Mail.GetItemValue("RequiredAttendees");
                if (DisplayString(Mail.GetItemValue("ApptUnid")) == "")
                {
                    foreach (var item in attendees)
                    {
                        attendeesKey += item.ToString();
                    }
                    // The key joins subject and attendee strings with no separator. For example,
                    // the first "Sync" entry with attendees A and B stores 1 and uses the raw
                    // times; the next one passes 1 to AddDays and stores 2.
                    if (eventCount.Contains(Calendar.Subject + attendeesKey))
                    {
                        Calendar.StartDate = Convert.ToDateTime(AddDays(Mail.GetItemValue("StartDateTime"), (int)eventCount[Calendar.Subject + attendeesKey]));
                        Calendar.EndDate = Convert.ToDateTime(AddDays(Mail.GetItemValue("EndDateTime"), (int)eventCount[Calendar.Subject + attendeesKey]));
                        eventCount[Calendar.Subject + attendeesKey] = (int)eventCount[Calendar.Subject + attendeesKey] + 1;
                    }
                    else
                    {
                        // On the first sighting the count starts at 1, so the next match passes 1
                        // to AddDays.
                        eventCount.Add(Calendar.Subject + attendeesKey, 1);
                        Calendar.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("StartDateTime")));
                        Calendar.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("EndDateTime")));
                    }
                }
                else
                {
                    // Entries with an ApptUnid take their times as-is and are never counted.
                    Calendar.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("StartDateTime")));
                    Calendar.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("EndDateTime")));
                }
            }


            String MeetingStatus = String.Empty;
            MeetingStatus = DisplayString(Mail.GetItemValue("MeetingStatus"));
            // Only when "10" appears is the status cleaned: every "10" and "MTG:" is removed, and
            // each ")" becomes an HTML line break.
            if (MeetingStatus.Contains("10"))
            {

                MeetingStatus = MeetingStatus.Replace("10", String.Empty).Replace("MTG:", String.Empty).Replace(")", "<br/>");
            }

            // The status is appended in bold even when empty, which leaves an empty <b></b> pair.
            Calendar.Subject = Calendar.Subject + "<b>" + MeetingStatus + "</b>";

            try
            {
                String RequiredAttendees = String.Empty;
                foreach (var item in (object[])Mail.GetItemValue("RequiredAttendees"))
                {
                    try
                    {
                        // Each attendee is followed by ";<br/>", so the list renders one per line
                        // in HTML.
                        RequiredAttendees = RequiredAttendees + item.ToString() + ";<br/>";
                    }
#pragma warning disable 168
                    catch ( Exception ex )
#pragma warning restore 168
                    {
                    }
                }
                // This removes every "10" in the list and turns each pair of single quotes into
                // five non-breaking spaces.
                RequiredAttendees = RequiredAttendees.Replace("10", String.Empty).Replace("''", "&nbsp&nbsp&nbsp&nbsp&nbsp");

                // The recipient header goes before the body already copied from the document.
                Calendar.Body = "<b>To Recipients:</b>" + RequiredAttendees + "<br>" + Calendar.Body;
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }

            if (Mail.HasEmbedded == true)
            {
                // Only items named $FILE are used; each of their values is an attachment name.
                foreach (Domino.NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        Object[] files = (Object[])item.Values;
                        for (int i = 0; i < files.Length; i++)
                        {
                            String tempFile = GetTempFilePath(Mail.GetAttachment(files[i].ToString()).Name);
                            Mail.GetAttachment(files[i].ToString()).ExtractFile(tempFile);
                            Calendar.Attachments.Add(Mail.GetAttachment(files[i].ToString()).Name, System.IO.File.ReadAllBytes(tempFile));
                            // Bytes are read into memory before the temp file is deleted.
                            System.IO.File.Delete(tempFile);
                        }
                    }
                }
            }


            return Calendar;
        }

        private static String GetTempFilePath(String attachmentName)
        {
            // Trailing separators are trimmed so the string matches what GetDirectoryName returns
            // below.
            String tempDir = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath()).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            String fileName = System.IO.Path.GetFileName(attachmentName);
            String fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempDir, fileName));
            // Only the file-name part is kept. Empty names, or paths that would not sit directly
            // in the temp directory (compared case-insensitively), throw instead of returning.
            if (String.IsNullOrEmpty(fileName) || !String.Equals(System.IO.Path.GetDirectoryName(fullPath), tempDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid attachment name: " + attachmentName);
            }
            return fullPath;
        }
    }
}
