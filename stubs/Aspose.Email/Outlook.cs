// Replacement for Aspose.Email's Outlook items (a paid library that isn't served here). The MSG that
// an item saves never leaves memory, so it is a plain MIME message whose X-Item- headers carry the
// item's own fields. Only the members that the project calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Aspose.Email.Mail;
using MimeKit;

namespace Aspose.Email.Outlook
{
    [Flags]
    public enum MapiMessageFlags { MSGFLAG_SUBMIT = 0x4, MSGFLAG_HASATTACH = 0x10, MSGFLAG_ORIGIN_INTERNET = 0x2000 }

    public enum MapiRecipientType { MAPI_TO }

    public enum MapiTaskStatus { NotStarted, InProgress }

    public enum ContactSaveFormat { Msg }

    public enum AppointmentSaveFormat { Msg }

    public enum NoteSaveFormat { Msg }

    public enum TaskSaveFormat { Msg }

    public class MapiMessage
    {
        private MailMessage mail = new MailMessage();
        private MapiMessageFlags flags;

        public string Subject => mail.Subject;

        public string SenderName { get; set; }

        public string SenderEmailAddress { get; set; }

        public string SentRepresentingName { get; set; }

        public DateTime DeliveryTime { get; set; }

        public DateTime ClientSubmitTime { get; set; }

        public void SetMessageFlags(MapiMessageFlags messageFlags) => flags |= messageFlags;

        public static MapiMessage FromMailMessage(MailMessage mail)
        {
            string name = mail.From ?? string.Empty, address = name;
            if (MailboxAddress.TryParse(name, out MailboxAddress sender))
            {
                name = string.IsNullOrEmpty(sender.Name) ? sender.Address : sender.Name;
                address = sender.Address;
            }
            return new MapiMessage { mail = mail.Copy(), DeliveryTime = mail.Date, ClientSubmitTime = mail.Date, SenderName = name, SentRepresentingName = name, SenderEmailAddress = address };
        }

        /// <summary>Reads an MSG, here a MIME message, from the stream's position.</summary>
        public static MapiMessage FromStream(Stream stream) => FromMailMessage(MailMessage.Load(stream));

        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            MailMessage message = mail.Copy();
            message.From = string.IsNullOrEmpty(SenderName) || SenderName == SenderEmailAddress ? SenderEmailAddress : "\"" + SenderName.Replace("\"", string.Empty) + "\" <" + SenderEmailAddress + ">";
            message.Date = DeliveryTime;
            return message;
        }
    }

    public class MapiAttachment
    {
        public string DisplayName { get; set; }

        public byte[] Content { get; set; }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
        public void Add(string name, byte[] content) => Add(new MapiAttachment { DisplayName = name, Content = content });
    }

    public class MapiRecipientCollection : List<string>
    {
        public void Add(string address, string displayName, MapiRecipientType type) =>
            Add(string.IsNullOrEmpty(displayName) ? address : "\"" + displayName + "\" <" + address + ">");
    }

    /// <summary>What the Outlook items share: subject, body, attachments, and the MSG they save.</summary>
    public abstract class MapiItem : IDisposable
    {
        private MapiMessageFlags flags;

        public string Subject { get; set; }

        public string Body { get; set; }

        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        public void SetMessageFlags(MapiMessageFlags messageFlags) => flags |= messageFlags;

        public void Dispose()
        {
        }

        internal void SaveMsg(Stream stream, string from, string to, DateTime date)
        {
            MailMessage message = new MailMessage { Subject = Subject, Body = Body, From = from, To = to, Date = date };
            foreach (MapiAttachment attachment in Attachments)
            {
                message.AddAttachment(new Attachment(new MemoryStream(attachment.Content), attachment.DisplayName));
            }
            AddFields(this, "X-Item-", message.Headers);
            message.WriteTo(stream);
        }

        /// <summary>Every field that is set, the nested sets of a contact by their dotted path.</summary>
        private static void AddFields(object item, string prefix, Dictionary<string, string> fields)
        {
            foreach (PropertyInfo property in item.GetType().GetProperties().Where(p => p.DeclaringType != typeof(MapiItem)))
            {
                object value = property.GetValue(item, null);
                if (value is DateTime time)
                {
                    value = time == default(DateTime) ? null : time.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else if (value is string[] list)
                {
                    value = string.Join(", ", list.Where(v => !string.IsNullOrEmpty(v)));
                }
                if (value is string || value is Enum)
                {
                    if (value.ToString().Length > 0)
                    {
                        fields[prefix + property.Name] = value.ToString().Replace("\r", string.Empty).Replace("\n", " / ");
                    }
                }
                else if (value != null && !(value is IEnumerable) && value.GetType().Assembly == typeof(MapiItem).Assembly)
                {
                    AddFields(value, prefix + property.Name + ".", fields);
                }
            }
        }
    }

    public class MapiCalendar : MapiItem
    {
        private readonly string organizer;
        private readonly MapiRecipientCollection attendees = new MapiRecipientCollection();

        public MapiCalendar()
        {
        }

        public MapiCalendar(string location, string subject, string body, DateTime startDate, DateTime endDate, string organizer, MapiRecipientCollection attendees)
        {
            Location = location;
            Subject = subject;
            Body = body;
            StartDate = startDate;
            EndDate = endDate;
            this.organizer = organizer;
            this.attendees = attendees;
        }

        public string Location { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public void Save(Stream stream, AppointmentSaveFormat format) =>
            SaveMsg(stream, organizer, string.Join(", ", attendees.Where(a => !string.IsNullOrWhiteSpace(a))), StartDate);
    }

    public class MapiNote : MapiItem
    {
        public DateTime CreationDate { get; set; }

        /// <summary>Room for the category slots that the callers write.</summary>
        public string[] Categories { get; set; } = new string[2];

        public void Save(Stream stream, NoteSaveFormat format) => SaveMsg(stream, null, null, CreationDate);
    }

    public class MapiTask : MapiItem
    {
        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public DateTime DateCompleted { get; set; }

        public MapiTaskStatus Status { get; set; }

        /// <summary>Room for the category slots that the callers write.</summary>
        public string[] Categories { get; set; } = new string[2];

        public void Save(Stream stream, TaskSaveFormat format) => SaveMsg(stream, null, null, StartDate);
    }

    public class MapiContact : MapiItem
    {
        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();

        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();

        public MapiContactPersonalInfoPropertySet PersonalInfo { get; } = new MapiContactPersonalInfoPropertySet();

        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();

        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();

        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet();

        public MapiContactEventPropertySet Events { get; } = new MapiContactEventPropertySet();

        public void Save(Stream stream, ContactSaveFormat format) => SaveMsg(stream, null, null, default(DateTime));
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Initials { get; set; }
        public string Surname { get; set; }
        public string Nickname { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }
        public string Title { get; set; }
        public string DepartmentName { get; set; }
        public string Assistant { get; set; }
        public string ManagerName { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string Location { get; set; }
        public string Notes { get; set; }
        public string SpouseName { get; set; }
        public string PersonalHomePage { get; set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress DefaultEmailAddress { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email2 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email3 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress BusinessFax { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress HomeFax { get; } = new MapiContactElectronicAddress();
        public bool UseAutocomplete { get; set; }
    }

    public class MapiContactPhysicalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Address { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress HomeAddress { get; } = new MapiContactPhysicalAddress();
    }

    public class MapiContactEventPropertySet
    {
        public DateTime Birthday { get; set; }
        public DateTime WeddingAnniversary { get; set; }
    }
}
