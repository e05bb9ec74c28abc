/*
 * Converts a Notes calendar entry into an Aspose MapiMessage by filling a MapiCalendar from the
 * document's items and reloading it through MSG format. Each item is read in its own try block, so
 * a missing or unreadable item leaves that field at its default. When no start date could be read
 * from the item text, the dates come from the StartDateTime and EndDateTime value lists, and for
 * weekly entries the shared weeklyEntryCount table picks which occurrence each converted entry
 * takes. Files in $FILE items are copied in through temporary files before the calendar is saved.
 */
using System;
using System.IO;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Domino;
namespace NordeLix
{
    /// <summary>
    /// Provides utility methods for reading and writing Notes (.nsf) databases
    /// </summary>
    public partial class NSFUtility
    {
        /// <summary>
        /// Converts NotesDocument(Calendar Entry) to MapiCalendar
        /// </summary>
        /// <param name="Mail"> NotesDocument(Calendar Entry) to be converted </param>
        /// <returns>MapiMessage object</returns>
        public MapiMessage ToMapiCalendar(NotesDocument Mail)
        {
            // Recipients are gathered first because the MapiCalendar constructor takes them; every
            // value becomes a To recipient with an empty display name, a value that fails to add
            // is skipped, and a failure reading the item leaves the collection empty.
            MapiRecipientCollection recipients = new MapiRecipientCollection();
            try
            {
                foreach (var item in Mail.GetItemValue("Recipients"))
                {
                    try
                    {
                        
						recipients.Add(item.ToString(), string.Empty, MapiRecipientType.MAPI_TO);
                    }
                    catch (Exception)
                    { }
                }
            }
            catch (Exception)
            {
            }
			
			string sender;
			sender = DisplayString(Mail.GetItemValue("From"));
			// Only quoted From text is cleaned: quotes, slashes and "cn=" are removed, so
			// "\"cn=X/o=Y\"" becomes "Xo=Y".
			if (sender.Contains("\""))
			{
				sender = sender.Replace("\"", string.Empty).Replace("/",string.Empty).Replace("cn=","");
			}
				
			// Empty strings and default DateTime values are placeholders for the steps below, and
			// the default start date is what the check before the recurrence handling looks for.
			using (MapiCalendar calendar = new MapiCalendar(string.Empty, string.Empty, string.Empty,
                new DateTime(), new DateTime(), sender, recipients))
            {
            // Configure mail message
            try
            {
                calendar.Body = Mail.GetFirstItem("Body").Text;
            }
            catch (Exception)
            {}
            try
            {
                calendar.Location = DisplayString(Mail.GetItemValue("Location"));
            }
            catch (Exception)
            {}
            try
            {
                calendar.Subject = Mail.GetFirstItem("Subject").Text;
            }
            catch (Exception)
            {}
            try
            {
                calendar.StartDate = Convert.ToDateTime(Mail.GetFirstItem("StartDateTime").Text);
            }
            catch (Exception)
            {}
            try
            {
                calendar.EndDate = Convert.ToDateTime(Mail.GetFirstItem("EndDateTime").Text);
                // The submit flag is set only when the end date converted, because an exception on
                // the line above skips it.
                calendar.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
            }
            catch (Exception)
            {}
            // The start date still equals the default only if reading or converting the
            // StartDateTime text above failed.
            if (calendar.StartDate == new DateTime())
            {
                string weeks = string.Empty;
                
                
                object[] weekdays = Mail.GetItemValue("WeekDays");
               
                // For weekly entries the WeekDays values are joined onto the subject to form the
                // key into weeklyEntryCount.
                if (DisplayString(Mail.GetItemValue("RecurType")) == "Weekly")
                {
                    foreach (object val in weekdays) 
					{
                        weeks = weeks + val.ToString();
                    }
                    // weeklyEntryCount counts how many entries with this subject and weekday set
                    // have been converted, so each one with the same key takes the next
                    // occurrence's dates.
                    // Example: the third entry with key "Standup" plus its weekdays reads index 2,
                    // then the count becomes 3.
                    if (weeklyEntryCount.Contains(calendar.Subject + weeks))
                    {
                        calendar.StartDate = Convert.ToDateTime(DisplayStringByIndex(Mail.GetItemValue("StartDateTime"), (int)weeklyEntryCount[calendar.Subject + weeks]));
                        calendar.EndDate = Convert.ToDateTime(DisplayStringByIndex(Mail.GetItemValue("EndDateTime"), (int)weeklyEntryCount[calendar.Subject + weeks]));
                        weeklyEntryCount[calendar.Subject + weeks] = ((int)weeklyEntryCount[calendar.Subject + weeks]) + 1;
                    }
                    else
                    {
                        // The first entry with a key stores 1, so the next entry with the same key
                        // reads index 1.
                        weeklyEntryCount.Add(calendar.Subject + weeks, 1);
                        calendar.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("StartDateTime")));
                        calendar.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("EndDateTime")));
                    }
                }
                else
                {
                    // These conversions are not in a try block, so a failure here leaves the
                    // method with an exception.
                    calendar.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("StartDateTime")));
                    calendar.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("EndDateTime")));
                }
            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in Mail.Items)
                {
                    // Each value of a $FILE item names an attachment, which is extracted to the
                    // temp folder under its file name, read back as bytes and deleted.
                    if (item.Name.Equals("$FILE"))
                    {
                        object[] atts = item.Values;
                        for (int i = 0; i < atts.Length; i++)
                        {
                            var attachment = Mail.GetAttachment(atts[i].ToString());
                            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(attachment.Name));
                            attachment.ExtractFile(tempFile);
                            calendar.Attachments.Add(attachment.Name, File.ReadAllBytes(tempFile));
                            File.Delete(tempFile);
                        }
                    }
                }
            }
            using (MemoryStream mem = new MemoryStream())
            {
                calendar.Save(mem, AppointmentSaveFormat.Msg);
                // Rewinding is needed so FromStream reads the MSG data from its start rather than
                // from the end left by Save.
                mem.Position = 0;
                MapiMessage message = MapiMessage.FromStream(mem);
                // The cleaned sender string is set again on the reloaded message as its sender
                // address.
                message.SenderEmailAddress = sender;
                return message;
            }
			
            }
        }
    }
}
