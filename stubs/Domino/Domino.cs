// Stand-in for Lotus Notes (the Domino COM interop), a host program that can't be had here.
// A DXL file (Domino's XML) is the database; its <document> elements are the documents. Only the
// members that the project calls are here. MIME parsing is handed on to MimeKit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using MimeKit;
using MimeKit.IO;
using MimeKit.IO.Filters;

namespace Domino
{
    public enum MIME_ENCODING { ENC_NONE, ENC_QUOTED_PRINTABLE, ENC_BASE64, ENC_IDENTITY_7BIT, ENC_IDENTITY_8BIT, ENC_IDENTITY_BINARY, ENC_EXTENSION }

    public enum SEARCH_PATH { SEARCH_DEPTH }

    public class NotesSession
    {
        public bool ConvertMime { get; set; } = true;

        public NotesDXLExporter CreateDXLExporter() => new NotesDXLExporter();

        /// <summary>The server is ignored: the database is the DXL file at the given path.</summary>
        public NotesDatabase GetDatabase(string server, string dbFile) => new NotesDatabase(dbFile);
    }

    public class NotesDatabase
    {
        private readonly XmlDocument xml = new XmlDocument();

        internal NotesDatabase(string path) => xml.Load(path);

        public NotesDocumentCollection AllDocuments =>
            new NotesDocumentCollection(xml.GetElementsByTagName("document").Cast<XmlElement>().Select(e => new NotesDocument(e)).ToList());
    }

    public class NotesDocumentCollection
    {
        private readonly List<NotesDocument> documents;

        internal NotesDocumentCollection(List<NotesDocument> documents) => this.documents = documents;

        public NotesDocument GetFirstDocument() => documents.FirstOrDefault();

        public NotesDocument GetNextDocument(NotesDocument document) => documents.ElementAtOrDefault(documents.IndexOf(document) + 1);
    }

    public class NotesDocument
    {
        internal readonly XmlElement Element;

        internal NotesDocument(XmlElement element) => Element = element;

        public string UniversalID => Children(Element).Where(e => e.LocalName == "noteinfo").Select(e => e.GetAttribute("unid")).FirstOrDefault() ?? string.Empty;

        private object[] items;

        /// <summary>Read once. DXL keeps the Form item as the document's form attribute.</summary>
        public object[] Items
        {
            get
            {
                if (items == null)
                {
                    List<NotesItem> list = Children(Element).Where(e => e.LocalName == "item").Select(e => new NotesItem(this, e)).ToList();
                    if (Element.HasAttribute("form") && !list.Any(i => IsNamed(i, "Form")))
                    {
                        list.Add(new NotesItem(this, "Form", new object[] { Element.GetAttribute("form") }));
                    }
                    items = list.ToArray();
                }
                return items;
            }
        }

        public bool HasEmbedded => GetFirstItem("$FILE") != null;

        /// <summary>Item names are not case-sensitive. An absent item gives null.</summary>
        public NotesItem GetFirstItem(string name) => Items.Cast<NotesItem>().FirstOrDefault(i => IsNamed(i, name));

        /// <summary>As in Notes, an absent item gives one empty string.</summary>
        public object[] GetItemValue(string name) => GetFirstItem(name)?.Values ?? new object[] { string.Empty };

        public NotesEmbeddedObject GetAttachment(string name) =>
            Element.GetElementsByTagName("file").Cast<XmlElement>().Where(f => f.GetAttribute("name") == name).Select(f => new NotesEmbeddedObject(f)).FirstOrDefault();

        /// <summary>The root entity of the document's mime element, a whole MIME message; null without one.</summary>
        public NotesMIMEEntity GetMIMEEntity(string itemName)
        {
            XmlNode mime = Element.GetElementsByTagName("mime").Item(0);
            return mime == null ? null : new NotesMIMEEntity(MimeEntity.Load(new MemoryStream(Encoding.UTF8.GetBytes(mime.InnerText.TrimStart()))), null, 0);
        }

        internal static IEnumerable<XmlElement> Children(XmlNode node) => node.ChildNodes.OfType<XmlElement>();

        private static bool IsNamed(NotesItem item, string name) => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase);
    }

    public class NotesItem
    {
        private readonly NotesDocument document;

        internal NotesItem(NotesDocument document, string name, object[] values)
        {
            this.document = document;
            Name = name;
            Values = values;
        }

        internal NotesItem(NotesDocument document, XmlElement item)
            : this(document, item.GetAttribute("name"), NotesDocument.Children(item).Select(ValuesOf).FirstOrDefault() ?? new object[] { string.Empty })
        {
        }

        public string Name { get; }

        public object[] Values { get; }

        /// <summary>The values as one text, dates and numbers in the current culture.</summary>
        public string Text => string.Join("; ", Values.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)));

        public NotesMIMEEntity GetMIMEEntity() => document.GetMIMEEntity(Name);

        private static object[] ValuesOf(XmlElement value)
        {
            switch (value.LocalName)
            {
                case "textlist":
                case "numberlist":
                case "datetimelist":
                    return NotesDocument.Children(value).SelectMany(ValuesOf).ToArray();
                case "number":
                    return new object[] { double.Parse(value.InnerText, CultureInfo.InvariantCulture) };
                case "datetime":
                    return new object[] { ParseDate(value.InnerText) };
                case "object":
                    return value.GetElementsByTagName("file").Cast<XmlElement>().Select(f => (object)f.GetAttribute("name")).ToArray();
                case "richtext":
                    string[] paragraphs = NotesDocument.Children(value).Where(p => p.LocalName == "par").Select(p => p.InnerText).ToArray();
                    return new object[] { paragraphs.Length > 0 ? string.Join(Environment.NewLine, paragraphs) : value.InnerText };
                default:
                    return new object[] { value.InnerText };
            }
        }

        /// <summary>DXL's form, such as 20261201T093000,00+01, read as local time.</summary>
        private static DateTime ParseDate(string text)
        {
            Match m = Regex.Match(text.Trim(), @"^(\d{8})(?:T(\d{6})(?:,\d+)?(Z|[+-]\d{2}(\d{2})?)?)?$");
            DateTime time = DateTime.ParseExact(m.Groups[1].Value + (m.Groups[2].Success ? m.Groups[2].Value : "000000"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            if (!m.Groups[3].Success)
            {
                return time;
            }
            string zone = m.Groups[3].Value;
            int sign = zone[0] == '-' ? -1 : 1;
            TimeSpan offset = zone == "Z" ? TimeSpan.Zero : new TimeSpan(sign * int.Parse(zone.Substring(1, 2)), sign * (m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0), 0);
            return new DateTimeOffset(time, offset).LocalDateTime;
        }
    }

    public class NotesEmbeddedObject
    {
        private readonly XmlElement file;

        internal NotesEmbeddedObject(XmlElement file) => this.file = file;

        public string Name => file.GetAttribute("name");

        public void ExtractFile(string path) =>
            File.WriteAllBytes(path, Convert.FromBase64String(file.GetElementsByTagName("filedata").Item(0)?.InnerText ?? string.Empty));
    }

    public class NotesDXLExporter
    {
        public bool ConvertNotesbitmapsToGIF { get; set; }

        public bool OutputDOCTYPE { get; set; }

        /// <summary>The document's DXL, as it stands in the database file.</summary>
        public string Export(NotesDocument document) => document.Element.OuterXml;
    }

    public class NotesMIMEEntity
    {
        // MIME_ENCODING's values in order, as MimeKit names them.
        private static readonly ContentEncoding[] encodings =
        {
            ContentEncoding.Default, ContentEncoding.QuotedPrintable, ContentEncoding.Base64, ContentEncoding.SevenBit,
            ContentEncoding.EightBit, ContentEncoding.Binary, ContentEncoding.UUEncode
        };

        private readonly MimeEntity entity;
        private readonly NotesMIMEEntity parent;
        private readonly int index;

        internal NotesMIMEEntity(MimeEntity entity, NotesMIMEEntity parent, int index)
        {
            this.entity = entity;
            this.parent = parent;
            this.index = index;
        }

        public string ContentType => entity.ContentType.MediaType;

        public string ContentSubType => entity.ContentType.MediaSubtype;

        public string Headers
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                entity.Headers.WriteTo(stream);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimEnd('\r', '\n');
            }
        }

        public MIME_ENCODING Encoding => (MIME_ENCODING)Math.Max(0, Array.IndexOf(encodings, (entity as MimePart)?.ContentTransferEncoding ?? ContentEncoding.Default));

        /// <summary>The content as stored, still transfer-encoded; empty for a multipart.</summary>
        public string ContentAsText
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                (entity as MimePart)?.Content?.WriteTo(stream);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public string Preamble => (entity as Multipart)?.Preamble ?? string.Empty;

        /// <summary>The parent's boundary line that opens this part.</summary>
        public string BoundaryStart => parent == null ? string.Empty : "\n--" + ((Multipart)parent.entity).Boundary + "\n";

        /// <summary>The closing line of a multipart's own boundary; empty for other parts.</summary>
        public string BoundaryEnd => entity is Multipart multipart ? "\n--" + multipart.Boundary + "--\n" : string.Empty;

        public NotesMIMEEntity GetFirstChildEntity() => entity is Multipart multipart && multipart.Count > 0 ? new NotesMIMEEntity(multipart[0], this, 0) : null;

        public NotesMIMEEntity GetNextSibling() =>
            parent != null && index + 1 < ((Multipart)parent.entity).Count ? new NotesMIMEEntity(((Multipart)parent.entity)[index + 1], parent, index + 1) : null;

        public NotesMIMEEntity GetParentEntity() => parent;

        /// <summary>Depth first: the first child, else the next sibling of this part or of its nearest ancestor.</summary>
        public NotesMIMEEntity GetNextEntity(SEARCH_PATH search)
        {
            NotesMIMEEntity next = GetFirstChildEntity();
            for (NotesMIMEEntity e = this; next == null && e != null; e = e.parent)
            {
                next = e.GetNextSibling();
            }
            return next;
        }

        /// <summary>Re-encodes the content; the Content-Transfer-Encoding header follows.</summary>
        public void EncodeContent(MIME_ENCODING encoding)
        {
            if (!(entity is MimePart part))
            {
                return;
            }
            ContentEncoding target = encodings[(int)encoding];
            MemoryStream encoded = new MemoryStream();
            using (FilteredStream filtered = new FilteredStream(encoded))
            {
                filtered.Add(EncoderFilter.Create(target));
                part.Content.DecodeTo(filtered);
                filtered.Flush();
            }
            part.Content = new MimeContent(new MemoryStream(encoded.ToArray()), target);
            part.ContentTransferEncoding = target;
        }
    }
}
