using System;
using System.Linq;
using System.Text;
using Aspose.Email.Exchange;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Domino;
using NordeLix;
using Xunit;

namespace Tests
{
    public class NSFUtilityTests
    {
        private readonly NotesDocument[] documents = Sample.Documents();
        private readonly NSFUtility utility = new NSFUtility(new NotesSession());

        [Fact]
        public void ToMapiMessage_MimeMail_KeepsHeadersBothBodiesAndTheAttachmentOnce()
        {
            MapiMessage message = utility.ToMapiMessage(documents[0]);
            MailMessage mail = Sample.Mail(message);

            Assert.Equal("Quarterly report", message.Subject);
            Assert.Equal("Ann Smith", message.SenderName);
            Assert.Equal("ann@acme.example", message.SenderEmailAddress);
            Assert.Equal("bob@acme.example, \"Carl Jones\" <carl@acme.example>", mail.To);
            Assert.Equal(Sample.Local(12, 1, 9, 30), message.DeliveryTime);
            Assert.Equal("The report is attached.", mail.Body.Trim());
            Assert.Equal("<p>The report is <b>attached</b>.</p>", mail.HtmlBody.Trim());
            Attachment attachment = Assert.Single(mail.Attachments);
            Assert.Equal("report.csv", attachment.Name);
            Assert.Equal("quarter,sales\nQ3,120\n", Encoding.ASCII.GetString(Sample.Bytes(attachment)));
        }

        [Fact]
        public void ToMapiMessage_RichTextMail_TakesItsItems()
        {
            MapiMessage message = utility.ToMapiMessage(documents[1]);
            MailMessage mail = Sample.Mail(message);

            Assert.Equal("Lunch on Friday", message.Subject);
            Assert.Equal("dave@acme.example", message.SenderEmailAddress);
            Assert.Equal("Eve White@DC=Acme, frank@acme.example", mail.To.Trim());
            Assert.Equal("Gina Green@DC=Acme", mail.CC.Trim());
            Assert.Equal("Hal King@DC=Acme, ivy@acme.example", mail.Bcc.Trim());
            Assert.Equal(Sample.Local(12, 4, 12, 0), message.DeliveryTime);
            Assert.Equal("Shall we meet at noon?", mail.Body.Trim());
            Attachment attachment = Assert.Single(mail.Attachments);
            Assert.Equal("menu.txt", attachment.Name);
            Assert.Equal("Soup of the day\n", Encoding.ASCII.GetString(Sample.Bytes(attachment)));
        }

        [Fact]
        public void RichTextBody_WithAPictureOrQuotedText_KeepsItsText()
        {
            NotesDocument[] mails = Sample.Documents(Sample.Write(
                Sample.Item("Body", "<richtext><par>See the chart.</par><par><picture width=\"1px\" height=\"1px\"><gif>R0lGODlhAQABAAAAACw=</gif></picture></par></richtext>"),
                Sample.Item("Body", "<richtext><par>Use mode=\"fast\".</par></richtext>")));

            Assert.Contains("See the chart.", Sample.Mail(utility.ToMapiMessage(mails[0])).Body);
            Assert.Equal("Use mode=\"fast\".", Sample.Mail(utility.ToMapiMessage(mails[1])).Body);
        }

        [Fact]
        public void ToMapiContact_CarriesTheContactFieldsThroughTheMsg()
        {
            MailMessage mail = Sample.Mail(utility.ToMapiContact(documents[2]));

            Assert.Equal("Met at the fair.", mail.Body.Trim());
            Assert.Equal("Ivy", mail.Headers["X-Item-NameInfo.GivenName"]);
            Assert.Equal("Moss", mail.Headers["X-Item-NameInfo.Surname"]);
            Assert.Equal("Acme", mail.Headers["X-Item-ProfessionalInfo.CompanyName"]);
            Assert.Equal("ivy@acme.example", mail.Headers["X-Item-ElectronicAddresses.Email1.EmailAddress"]);
            Assert.Equal("Springfield", mail.Headers["X-Item-PhysicalAddresses.WorkAddress.City"]);
            Assert.Equal("1980-03-15 00:00:00", mail.Headers["X-Item-Events.Birthday"]);
            Assert.Equal("ivy.vcf", Assert.Single(mail.Attachments).Name);
        }

        [Fact]
        public void ToMapiCalendar_Meeting_KeepsPlaceTimesSenderAndAttachment()
        {
            MapiMessage message = utility.ToMapiCalendar(documents[5]);
            MailMessage mail = Sample.Mail(message);

            Assert.Equal("Budget review", message.Subject);
            Assert.Equal("CN=Carl Jones/O=Acme", message.SenderEmailAddress);
            Assert.Equal("ann@acme.example, dave@acme.example", mail.To);
            Assert.Equal("Board room", mail.Headers["X-Item-Location"]);
            Assert.Equal(Sample.Local(12, 10, 14, 0), message.DeliveryTime);
            Assert.Equal(Sample.Local(12, 10, 15, 0).ToString("yyyy-MM-dd HH:mm:ss"), mail.Headers["X-Item-EndDate"]);
            Assert.Equal("Numbers for next year.", mail.Body.Trim());
            Assert.Equal("agenda.txt", Assert.Single(mail.Attachments).Name);
        }

        [Fact]
        public void ToMapiCalendar_WeeklyEntriesOfOneSubject_TakeTheirOwnOccurrence()
        {
            MapiMessage first = utility.ToMapiCalendar(documents[3]);
            MapiMessage second = utility.ToMapiCalendar(documents[4]);

            Assert.Equal(Sample.Local(12, 7, 9, 0), first.DeliveryTime);
            Assert.Equal(Sample.Local(12, 9, 9, 0), second.DeliveryTime);
            Assert.Equal(Sample.Local(12, 9, 9, 15).ToString("yyyy-MM-dd HH:mm:ss"), Sample.Mail(second).Headers["X-Item-EndDate"]);
        }

        [Fact]
        public void ToCalendar_RepeatedMeeting_ShiftsEachLaterOneByADayAndListsAttendees()
        {
            MapiCalendar first = utility.ToCalendar(documents[3]);
            MapiCalendar second = utility.ToCalendar(documents[4]);

            Assert.Equal(Sample.Local(12, 7, 9, 0), first.StartDate);
            Assert.Equal(Sample.Local(12, 8, 9, 0), second.StartDate);
            Assert.Equal(Sample.Local(12, 8, 9, 15), second.EndDate);
            Assert.Equal("Team standup<b></b>", second.Subject);
            Assert.Equal("Room 4", second.Location);
            Assert.Equal("<b>To Recipients:</b>bob@acme.example;<br/><br>What we did, what we will do.", second.Body);
        }

        [Fact]
        public void NoteTaskAndExchangeTask_MatchNoItemWhileTheirNamesStayHidden()
        {
            MapiMessage note = utility.ToMapiNote(documents[7]);
            MapiMessage task = utility.ToMapiTask(documents[6]);
            ExchangeTask exchangeTask = utility.ToMapiETask(documents[6]);

            Assert.Equal(string.Empty, note.Subject);
            Assert.Equal(string.Empty, task.Subject);
            Assert.Equal("NotStarted", Sample.Mail(task).Headers["X-Item-Status"]);
            Assert.Null(exchangeTask.Subject);
            Assert.Equal(ExchangeTaskStatus.WaitingOnOthers, exchangeTask.Status);
            Assert.Empty(exchangeTask.Attachments);
        }

        [Fact]
        public void HierarchicalNames_BecomeAddresses()
        {
            NotesDocument document = Sample.Documents(Sample.Write(
                Sample.Item("From", "<text>CN=Kim Lee/O=Acme</text>") +
                Sample.Item("SendTo", "<textlist><text>CN=Lou Ray/OU=Sales/O=Acme</text><text>CN=max@acme.example/O=Acme</text></textlist>") +
                Sample.Item("Body", "<richtext><par>Hi</par></richtext>")))[0];

            MapiMessage message = utility.ToMapiMessage(document);

            Assert.Equal("Kim Lee@Acme", message.SenderEmailAddress);
            Assert.Equal("Lou Ray@OU=Sales@DC=Acme, max@acme.example/DC=Acme", Sample.Mail(message).To.Trim());
        }

        [Fact]
        public void DateFallbacks_PublicationDateForMail_StoredDatesForEntriesWithAnApptUnid()
        {
            NotesDocument mail = Sample.Documents(Sample.Write(
                Sample.Item("Subject", "<text>Old</text>") + Sample.Item("$PublicationDate", "<datetime>20261102T080000,00+01</datetime>")))[0];
            string entry = Sample.Item("Subject", "<text>Review</text>") + Sample.Item("ApptUnid", "<text>X1</text>") +
                Sample.Item("StartDateTime", "<datetimelist><datetime>20261214T100000,00+01</datetime><datetime>20261215T100000,00+01</datetime></datetimelist>") +
                Sample.Item("EndDateTime", "<datetimelist><datetime>20261214T110000,00+01</datetime><datetime>20261215T110000,00+01</datetime></datetimelist>");
            NotesDocument[] entries = Sample.Documents(Sample.Write(entry, entry));

            Assert.Equal(Sample.Local(11, 2, 8, 0), utility.ToMapiMessage(mail).DeliveryTime);
            Assert.Equal(Sample.Local(12, 14, 10, 0), utility.ToCalendar(entries[0]).StartDate);
            Assert.Equal(Sample.Local(12, 14, 10, 0), utility.ToCalendar(entries[1]).StartDate);
        }
    }
}
