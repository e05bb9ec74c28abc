/*
 * Converts one Notes mail document into an Aspose MapiMessage by first filling an Aspose
 * MailMessage and then converting it with FromMailMessage. The document is exported to DXL, and
 * image data found under hotspot and picture elements is gathered into SubSubAttachment objects.
 * Each one later becomes a linked resource whose content ID matches a cid reference written into
 * the HTML body. The body comes from the DXL when picture elements exist, otherwise from a walk of
 * the Body item's MIME entities, followed by literal cleanup of quoted-printable escapes. The
 * method turns the shared session's ConvertMime setting off before the body is read and back on
 * after it is built. Recipients, subject, sender, dates and $FILE attachments are then copied,
 * each group inside its own try block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Mail;
using System.Xml;
using System.Linq;
using Domino;
using Aspose.Email.Outlook;
namespace NordeLix
{
    public partial class NSFUtility
    {
        /// <summary>
        /// Builds an Outlook message from one mail document. The body comes from one of two
        /// sources: the DXL export of the document when it has any "picture" elements, or otherwise
        /// the MIME entities of the Body item. Recipients, sender, subject, dates and $FILE
        /// attachments are copied after the body is built.
        /// </summary>
        private Aspose.Email.Outlook.MapiMessage ConvertMIMEToAsposeEmailFormat(Domino.NotesDocument notesDoc)
        {
            Aspose.Email.Outlook.MapiMessage mapiMsg = new Aspose.Email.Outlook.MapiMessage();
            // The MailMessage lives only inside this block. mapiMsg is produced from it near the
            // end of the block, before msg is disposed.
            using (Aspose.Email.Mail.MailMessage msg = new Aspose.Email.Mail.MailMessage())
            {
                // MIME conversion is switched off so the Body item can be read as MIME entities.
                // It is switched back on after the body is built, before the address items are
                // read.
                session.ConvertMime = false;
                // The Body item is looked up while ConvertMime is off. If it is null and no
                // picture element exists, both body branches below are skipped, and htmlBody keeps
                // whatever the hotspot step produced, which may be empty.
                Domino.NotesItem mimeItem = notesDoc.GetFirstItem("Body");
                // htmlBody collects the HTML that is finally set on the message. body collects
                // plain-text MIME parts and is only moved into htmlBody by the single-part
                // fallback further down.
                string htmlBody = string.Empty;
                string body = string.Empty;
                // Holds "html" once an HTML part has been read. It stays empty for plain parts.
                string bodyType = string.Empty;
                // The whole document is exported even when the MIME path is taken later, because
                // the XML is also searched for hotspots and, near the end, for items named Body.
                Domino.NotesDXLExporter dxl = session.CreateDXLExporter();
                // Notes bitmaps are exported as GIF so that each embedded image can later become a
                // linked resource of the form "image/<type>".
                dxl.ConvertNotesbitmapsToGIF = true;
                // The DOCTYPE declaration is left out of the exported string that is parsed on the
                // next lines.
                dxl.OutputDOCTYPE = false;
                string strdxl = dxl.Export(notesDoc);
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                // Setting InnerXml parses the DXL. An XmlException raised here is not caught
                // anywhere in this method and reaches the caller.
                xmldoc.InnerXml = strdxl;
                // sSAList receives hotspot images first and picture images after them. Its order
                // follows the counters appended to each content ID.
                List<SubSubAttachment> sSAList = new List<SubSubAttachment>();
                // GetElementsByTagName returns a list that follows later changes to the document,
                // so the hotspot rewrite below can change which picture elements it still holds
                // when its Count is checked.
                System.Xml.XmlNodeList pictures = xmldoc.GetElementsByTagName("picture");
                XmlNodeList hotspots = xmldoc.GetElementsByTagName("hotspotbegin");
                // Becomes true only when at least one hotspot yielded an image. The hotspot HTML
                // assembly below runs only in that case.
                bool istherehotspot = false;
                if (hotspots.Count > 0)
                {
                    // Starts at zero on each call. It is shared by every hotspot in the loop, so
                    // the suffixes run 0, 1, 2 across all hotspot images found.
                    int count = 0;
                    foreach (System.Xml.XmlNode hotspot in hotspots)
                    {
                        // A hotspot without a first child, without attributes or without an href
                        // makes the lookups below throw. The empty catch then drops that single
                        // hotspot, and the loop goes on with the next one.
                        try
                        {
                            // attrhref collects the first child's attributes as name="value" text
                            // and ends with a closing bracket, the hotspot's href text and a
                            // closing anchor tag. It is handed to the SubSubAttachment constructor
                            // below.
                            string attrhref = string.Empty;
                            string imgName = string.Empty;
                            System.Xml.XmlNode firstChildHotSpot = hotspot.FirstChild;
                            foreach (System.Xml.XmlNode imgAttr in firstChildHotSpot.Attributes)
                            {
                                // Each attribute adds a space, the pair and another space. For
                                // example, width 100 followed by height 50 gives " width="100"
                                // height="50" ", with two spaces between the pairs.
                                attrhref = attrhref + " " + imgAttr.Name + "=\"" + imgAttr.Value + "\" ";
                            }
                            // GetNamedItem returns null when the hotspot has no href attribute.
                            // Reading Value then throws, and the catch drops this hotspot before
                            // any image is recorded.
                            attrhref = attrhref + ">" + hotspot.Attributes.GetNamedItem("href").Value + "</a>";
                            // Only a second child that exists and is not named "data" is taken as
                            // image data. Its element name becomes the first constructor argument
                            // of the SubSubAttachment.
                            if (firstChildHotSpot.FirstChild.NextSibling != null && firstChildHotSpot.FirstChild.NextSibling.Name != "data")
                            {
                                // The content ID is the document's universal ID followed by a
                                // counter. The counter only advances when an image is actually
                                // found. For example, the UNID followed by "0", then the same UNID
                                // followed by "1".
                                imgName = notesDoc.UniversalID.ToString() + (count++).ToString();

                                // Leading and trailing newlines are trimmed from the base64 text
                                // before it is stored for the linked resource.
                                firstChildHotSpot.FirstChild.NextSibling.InnerText = (firstChildHotSpot.FirstChild.NextSibling.InnerText.Trim('\n'));

                                // The constructor gets the data element's name, the content ID,
                                // the trimmed text, the hotspot node whose content is overwritten
                                // later, and the attribute text built above.
                                sSAList.Add(new SubSubAttachment(firstChildHotSpot.FirstChild.NextSibling.Name, imgName, firstChildHotSpot.FirstChild.NextSibling.InnerText, hotspot, attrhref));
                                istherehotspot = true;
                            }

                        }
                        catch (Exception ex) { }
                    }
                    if (istherehotspot)
                    {
                        // Runs over hotspot entries only, because the picture loop has not added
                        // anything yet.
                        foreach (SubSubAttachment attch in sSAList)
                        {
                            // The hotspot's content is replaced by an img tag whose cid must match
                            // the ContentId given to the linked resource further down. Otherwise
                            // the image would not resolve in the message.
                            string innerxml = "<img src=\"cid:" + attch.ContentID() + "\" " + attch.GetTags() + " />";
                            // Assigning InnerXml parses the string as XML. A parse failure here is
                            // outside any try block and leaves the method.
                            attch.GetHotSpotElement().InnerXml = innerxml;
                        }

                        // Every item element in the document is visited, not only those that
                        // contain hotspots.
                        XmlNodeList itemTagList = xmldoc.GetElementsByTagName("item");
                        string hrefTagInnerXML;
                        foreach (System.Xml.XmlNode item in itemTagList)
                        {
                            // Reset for each item so that the attributes of one item are not
                            // carried into the next item's anchor.
                            hrefTagInnerXML = string.Empty;
                            try
                            {
                                // The first child of each item is detached, and its attributes are
                                // turned into attributes of the anchor that wraps the item's text.
                                XmlNode linkFirstChild = item.FirstChild;
                                // The child is removed before the anchor is written, so the item's
                                // InnerText used below no longer contains that child's text.
                                item.RemoveChild(linkFirstChild);
                                foreach (System.Xml.XmlNode hrefAttr in linkFirstChild.Attributes)
                                {
                                    // Attribute names other than name, href and hotspotbegin add
                                    // nothing to the anchor.
                                    switch (hrefAttr.Name)
                                    {
                                        case "name":
                                            hrefTagInnerXML = hrefTagInnerXML + " target=\"" + hrefAttr.Value + "\" ";
                                            break;
                                        case "href":
                                            // A bare "#" href is replaced by a fixed absolute URL.
                                            // Every other href value is copied unchanged.
                                            hrefTagInnerXML = hrefTagInnerXML + " href=\"" + ((hrefAttr.Value == "#") ? "http://google.com" : hrefAttr.Value) + "\" ";
                                            break;
                                        case "hotspotbegin":
                                            // This uses integer division. For example,
                                            // hotspotbegin="13" gives target="3".
                                            hrefTagInnerXML = hrefTagInnerXML + " target=\"" + Convert.ToInt32(hrefAttr.Value) / 4 + "\" ";
                                            break;
                                    }
                                }

                                // All three known targets, and a missing target, produce the same
                                // anchor. Any other target value leaves the item without an
                                // anchor.
                                if (linkFirstChild.Attributes.GetNamedItem("target") != null)
                                {
                                    // The target value is read from the removed child's
                                    // attributes, not from the anchor text built above.
                                    switch (linkFirstChild.Attributes.GetNamedItem("target").Value)
                                    {
                                        case "_self":
                                            // InnerText is wrapped here, so any child markup of
                                            // the item is dropped, and only its text appears
                                            // inside the anchor.
                                            item.InnerXml = "<a" + hrefTagInnerXML + ">" + item.InnerText + "</a>";
                                            break;
                                        case "_blank":
                                            item.InnerXml = "<a" + hrefTagInnerXML + ">" + item.InnerText + "</a>";
                                            break;
                                        case "_mfg":
                                            item.InnerXml = "<a" + hrefTagInnerXML + ">" + item.InnerText + "</a>";
                                            break;
                                    }
                                }
                                else
                                {
                                    item.InnerXml = "<a" + hrefTagInnerXML + ">" + item.InnerText + "</a>";
                                }
                            }
                            catch (Exception ex)
                            { }
                        }

                        // Each data element is appended to the body, followed by a line break.
                        foreach (System.Xml.XmlNode node in xmldoc.GetElementsByTagName("data"))
                        {
                            // All data elements anywhere in the document are taken, unlike the
                            // picture path, which reads only the children of the first richtext
                            // element. The copy is made after the hotspot and item rewrites, so
                            // their img and anchor markup is included.
                            htmlBody = htmlBody + node.InnerXml + "<br />";
                        }

                        //Replacing Closed Tags
                        foreach (System.Xml.XmlNode newline in xmldoc.GetElementsByTagName("newline"))
                        {
                            // Each newline element is turned into a br tag by rewriting its
                            // serialized text. For example, "<newline />" becomes "<br />".
                            htmlBody = htmlBody.Replace(newline.OuterXml, newline.OuterXml.Replace("newline", "br"));
                        }

                        // The "mybase64String" marker is removed, and each tab element is rendered
                        // as two non-breaking spaces.
                        htmlBody = htmlBody.Replace("mybase64String", string.Empty).Replace("<tab>", "&nbsp;&nbsp;");
                        // The result is one div, which the picture path below may still append to.
                        htmlBody = "<div>" + htmlBody + "</div>";
                    }

                }




                // This path runs whenever the DXL export contains any "picture" element. The MIME
                // path below is only reached when it contains none.
                if (pictures.Count > 0)
                {
                    try
                    {
                        // When hotspot images were found, sSAList already holds them, and the
                        // picture entries are appended after them.
                        int cnt = sSAList.Count;

                        foreach (System.Xml.XmlNode picture in pictures)
                        {
                            // xmlTags collects the picture's attributes in the same form as the
                            // hotspot attributes and ends with a closing bracket. It is passed to
                            // the SubSubAttachment constructor.
                            string xmlTags = string.Empty;
                            // The content ID is the universal ID followed by a per-picture counter
                            // that goes on after the hotspot images' counter.
                            string imgname = notesDoc.UniversalID.ToString() + (cnt++).ToString();
                            foreach (System.Xml.XmlNode imgAttr in picture.Attributes)
                            {
                                xmlTags = xmlTags + " " + imgAttr.Name + "=\"" + imgAttr.Value + "\" ";

                            }
                            // The data text is taken from the picture's first child, and leading
                            // and trailing newlines are trimmed before it is stored.
                            xmlTags = xmlTags + ">";
                            //Creating attachment objects 
                            sSAList.Add(new SubSubAttachment(picture.FirstChild.Name, imgname, picture.FirstChild.InnerText.Trim('\n'), picture.ParentNode, xmlTags));
                        }

                        //Assigning Attachment objects to item tag.
                        foreach (SubSubAttachment sa in sSAList)
                        {
                            string innerXML = "<img src=\"cid:" + sa.ContentID() + "\" " + sa.GetTags() + " />";
                            // Every entry is rewritten, including hotspot entries from the earlier
                            // step. For a picture entry the element is the picture's parent, so
                            // everything inside that parent, not only the picture, is replaced by
                            // the img tag.
                            sa.GetHotSpotElement().InnerXml = innerXML;
                        }
                        XmlNodeList itemList;
                        itemList = xmldoc.GetElementsByTagName("item");
                        {
                            string attribTags = string.Empty;

                            // Every item element is visited, and the element's first child is
                            // detached in the same way as in the hotspot path.
                            foreach (System.Xml.XmlNode item in itemList)
                            {
                                try
                                {
                                    attribTags = string.Empty;
                                    System.Xml.XmlNode linkFirstChild = item.FirstChild;
                                    item.RemoveChild(linkFirstChild);
                                    foreach (System.Xml.XmlNode hrefAttr in linkFirstChild.Attributes)
                                    {
                                        // Unlike the hotspot path, hotspotbegin is not handled
                                        // here. Only name and href become anchor attributes.
                                        switch (hrefAttr.Name)
                                        {
                                            case "name":
                                                attribTags = attribTags + " target=\"" + hrefAttr.Value + "\" ";
                                                break;
                                            case "href":
                                                attribTags = attribTags + " href=\"" + ((hrefAttr.Value == "#") ? "http://google.com" : hrefAttr.Value) + "\" ";
                                                break;
                                        }
                                    }

                                    if (linkFirstChild.Attributes.GetNamedItem("target") != null)
                                    {
                                        switch (linkFirstChild.Attributes.GetNamedItem("target").Value)
                                        {

                                            case "_self":
                                                // Here the item's InnerXml is wrapped rather than
                                                // its text, so markup written into the item, such as
                                                // img tags, stays inside the anchor.
                                                item.InnerXml = "<a" + attribTags + ">" + item.InnerXml + "</a>";
                                                break;
                                            case "_blank":
                                                item.InnerXml = "<a" + attribTags + ">" + item.InnerXml + "</a>";
                                                break;
                                            case "_mfg":
                                                item.InnerXml = "<a" + attribTags + ">" + item.InnerXml + "</a>";
                                                break;

                                        }
                                    }
                                    else
                                    {
                                        item.InnerXml = "<a" + attribTags + ">" + item.InnerXml + "</a>";
                                    }
                                }
                                catch (Exception ex)
                                { }
                            }
                            // Only the first richtext element is read. Its data children add text
                            // followed by a break, and its frameparent children are rendered
                            // separately and closed with a paragraph end.
                            foreach (System.Xml.XmlNode node in xmldoc.GetElementsByTagName("richtext")[0].ChildNodes)
                            {
                                // If the document has no richtext element, indexing the list gives
                                // null. Reading its children then throws, and the catch below sets
                                // the fallback body.
                                if (node.Name == "data")
                                {

                                    // htmlBody may already hold the hotspot path's div. The
                                    // picture path adds its text after it rather than replacing
                                    // it.
                                    htmlBody = htmlBody + node.InnerXml + "<br />";
                                }
                                else if (node.Name == "frameparent")
                                {
                                    // The frameparent node is passed to ToHtmlTable, and the text
                                    // it returns is followed by a paragraph end.
                                    htmlBody = htmlBody + ToHtmlTable(node) + "</p>";
                                }
                            }

                            //Replacing Closed Tags
                            foreach (System.Xml.XmlNode newline in xmldoc.GetElementsByTagName("newline"))
                            {
                                htmlBody = htmlBody.Replace(newline.OuterXml, newline.OuterXml.Replace("newline", "br"));
                            }


                            // The same marker removal and tab replacement is applied as in the
                            // hotspot path.
                            htmlBody = htmlBody.Replace("mybase64String", string.Empty).Replace("<tab>", "&nbsp;&nbsp;");
                            htmlBody = "<div>" + htmlBody + "</div>";
                        }

                    }
                    catch (Exception excll)
                    {
                        // When the DXL body cannot be built, the Body item's text stands in for it.
                        htmlBody = ConvertToPlainHTML(notesDoc.GetItemValue("Body"));
                    }
                }
                else if (mimeItem != null)
                {
                    // When GetMIMEEntity returns null, the walk is skipped. The cleanup step below
                    // then finds no HTML and falls back to the Body item's text.
                    Domino.NotesMIMEEntity bodyEntity = mimeItem.GetMIMEEntity();

                    if (bodyEntity != null)
                    {
                        // Only a top-level entity whose type is multipart is walked. Any other
                        // type is read as a single part in the else branch.
                        if (bodyEntity.ContentType.ToString() == "multipart")
                        {
                            Domino.NotesMIMEEntity nextMe = null;
                            // This walks the MIME tree depth first: first child, then next
                            // sibling, then the parent's next sibling. The loop ends when none of
                            // these exists.
                            for (Domino.NotesMIMEEntity child = bodyEntity.GetFirstChildEntity(); child != null; child = nextMe)
                            {
                                Domino.MIME_ENCODING eCoding = child.Encoding;
                                // Quoted-printable parts go through RepairHTML. Parts with other
                                // encodings are appended as they are.
                                if (eCoding.ToString() == "quoted-printable")
                                {
                                    // Parts whose subtype is neither html nor plain add nothing,
                                    // but their children are still visited by the walk.
                                    if (child.ContentSubType.ToString() == "html")
                                    {
                                        string htmlTxt = child.ContentAsText;
                                        htmlTxt = RepairHTML(htmlTxt);
                                        // In quoted-printable text "=" appears as "=3D", so
                                        // class=3D"panel" becomes class=3D"panel" align=left.
                                        // Where that is followed by a newline, the next line
                                        // removes it again.
                                        htmlTxt = htmlTxt.Replace("3D\"panel\"", "3D\"panel\" align=left ");
                                        htmlTxt = htmlTxt.Replace("3D\"panel\" align=left " + System.Environment.NewLine, string.Empty);
                                        // HTML parts are joined in walk order, after any text the
                                        // hotspot step left in htmlBody, so several HTML parts end
                                        // up in one body.
                                        htmlBody = htmlBody + htmlTxt;
                                        // The last html or plain part that is read decides
                                        // bodyType. An empty bodyType later causes the text to be
                                        // wrapped as plain HTML.
                                        bodyType = "html";
                                    }
                                    else if (child.ContentSubType.ToString() == "plain")
                                    {
                                        string plainTxt = child.ContentAsText;
                                        // Plain parts are joined into body, which a multipart walk
                                        // does not use again. The cleanup step reads the item text
                                        // instead when htmlBody is empty.
                                        body = body + RepairHTML(plainTxt);
                                        bodyType = string.Empty;
                                    }

                                }
                                else
                                {
                                    if (child.ContentSubType.ToString() == "html")
                                    {
                                        string htmlTxt = child.ContentAsText;
                                        htmlTxt = htmlTxt.Replace("3D\"panel\"", "3D\"panel\" align=left ");
                                        htmlTxt = htmlTxt.Replace("3D\"panel\" align=left " + System.Environment.NewLine, string.Empty);
                                        htmlBody = htmlBody + htmlTxt;
                                        bodyType = "html";
                                    }
                                    else if (child.ContentSubType.ToString() == "plain")
                                    {
                                        // Unlike the quoted-printable branch, a plain part here
                                        // leaves bodyType as it was, so an earlier html part keeps
                                        // bodyType at "html".
                                        body = body + child.ContentAsText;
                                    }

                                }

                                nextMe = child.GetFirstChildEntity();
                                if (nextMe == null)
                                {
                                    nextMe = child.GetNextSibling();
                                    if (nextMe == null)
                                    {
                                        // From a part with no next sibling, the walk goes up one
                                        // level and takes the parent's next sibling. When that
                                        // parent has none, the loop ends, even if entities higher
                                        // up still have siblings.
                                        nextMe = child.GetParentEntity();
                                        if (nextMe != null)
                                        {
                                            nextMe = nextMe.GetNextSibling();
                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            Domino.MIME_ENCODING eCoding = bodyEntity.Encoding;
                            if (eCoding.ToString() == "quoted-printable")
                            {
                                try
                                {
                                    if (bodyEntity.ContentSubType.ToString() == "html")
                                    {
                                        // Exceptions inside this single-part branch are swallowed,
                                        // so a failing read leaves htmlBody and body as they were,
                                        // and the fallback below decides the result.
                                        string htmlTxt = bodyEntity.ContentAsText;
                                        htmlTxt = RepairHTML(htmlTxt);
                                        htmlTxt = htmlTxt.Replace("3D\"panel\"", "3D\"panel\" align=left ");
                                        // Newlines are removed from a single-part quoted-printable
                                        // HTML body.
                                        htmlTxt = htmlTxt.Replace("\n", string.Empty);
                                        htmlBody = htmlBody + htmlTxt;
                                        bodyType = "html";
                                    }
                                    else if (bodyEntity.ContentSubType.ToString() == "plain")
                                    {
                                        string txt = bodyEntity.ContentAsText;
                                        body = body + RepairHTML(txt);
                                        bodyType = string.Empty;
                                    }
                                }
                                catch (Exception malException)
                                { }

                            }
                            else
                            {
                                try
                                {
                                    if (bodyEntity.ContentSubType.ToString() == "html")
                                    {
                                        // A non-quoted-printable single-part HTML body replaces,
                                        // rather than appends to, any text gathered so far.
                                        htmlBody = bodyEntity.ContentAsText;
                                        bodyType = "html";
                                    }
                                    else if (bodyEntity.ContentSubType.ToString() == "plain")
                                    {
                                        // Plain text is appended to body. Only the fallback below
                                        // can move it into htmlBody.
                                        body = body + bodyEntity.ContentAsText;
                                        bodyType = string.Empty;
                                    }
                                }
                                catch (Exception malException)
                                { }
                            }

                            // This fallback exists only for a single-part body. After a multipart
                            // walk, an empty htmlBody is handled by the cleanup block instead.
                            try
                            {
                                // The fallback order is the HTML body, then the plain body, then
                                // the Body item value rendered as plain HTML.
                                if (htmlBody == null || htmlBody == string.Empty)
                                {
                                    if (body != string.Empty)
                                    {

                                        // The plain text moves into htmlBody with bodyType still
                                        // empty, so after the escape cleanup it is wrapped by
                                        // ConvertToPlainHTML.
                                        htmlBody = body;
                                    }
                                    else
                                    {
                                        htmlBody = ConvertToPlainHTML(notesDoc.GetItemValue("Body"));
                                    }
                                }
                            }
                            catch (Exception Sae)
                            {
                                // Used when reading the Body item for the fallback throws, and the
                                // same call is simply tried again here.
                                htmlBody = ConvertToPlainHTML(notesDoc.GetItemValue("Body"));
                            }
                        }
                    }

                    try
                    {
                        // Non-empty text from any earlier step, including the hotspot step, goes
                        // through this cleanup. When htmlBody is empty, plain parts gathered by a
                        // multipart walk are not used, and the item's own text is read instead.
                        if (htmlBody != null && htmlBody != string.Empty)
                        {
                            // Quoted-printable soft line breaks and escape sequences are stripped
                            // as literal text. The order matters: "=20>" is removed before "=20"
                            // becomes a space. Similarly, "=0A" and "=0D" are handled before the
                            // broader "=0" removes whatever is left. An encoded "=3D\"" goes back to
                            // "=\"", so attribute values keep their quotes.
                            htmlBody = htmlBody.Replace("=\r\n", string.Empty);
                            htmlBody = htmlBody.Replace("=3D\"", "=\"");
                            htmlBody = htmlBody.Replace("3D\"panel\"", string.Empty);
                            htmlBody = htmlBody.Replace("=2E", string.Empty);
                            htmlBody = htmlBody.Replace("=20>", string.Empty);
                            htmlBody = htmlBody.Replace("=20=\r\n=20>", " ");
                            htmlBody = htmlBody.Replace("=0A", string.Empty);
                            htmlBody = htmlBody.Replace("=0D", string.Empty);
                            htmlBody = htmlBody.Replace("=D5", string.Empty);
                            htmlBody = htmlBody.Replace("=85", string.Empty);
                            htmlBody = htmlBody.Replace("=3D\"", string.Empty);
                            htmlBody = htmlBody.Replace("=A0", string.Empty);
                            htmlBody = htmlBody.Replace("=C2=A0", string.Empty);
                            // Any "=0" still left is deleted on its own, without the character
                            // after it. For example, "=09" becomes "9".
                            htmlBody = htmlBody.Replace("=0", string.Empty);
                            htmlBody = htmlBody.Replace("=C2=A0", string.Empty);
                            htmlBody = htmlBody.Replace("=0", string.Empty);
                            htmlBody = htmlBody.Replace("=9A", string.Empty);
                            htmlBody = htmlBody.Replace("=A9", string.Empty);
                            htmlBody = htmlBody.Replace("=A0", string.Empty);
                            htmlBody = htmlBody.Replace("=97", string.Empty);
                            htmlBody = htmlBody.Replace("wordpad\">", string.Empty);
                            htmlBody = htmlBody.Replace("=2C", string.Empty);
                            htmlBody = htmlBody.Replace("=92", string.Empty);
                            // "=20" becomes a space only after the "=20>" removal above, so that
                            // sequence disappears completely instead of turning into " >".
                            htmlBody = htmlBody.Replace("=20", " ");
                            htmlBody = htmlBody.Replace("3D\"panel\" align=left " + System.Environment.NewLine, string.Empty);
                            // A plain-text body is converted to HTML only after the escapes have
                            // been stripped.
                            if (bodyType == string.Empty)
                            {
                                // bodyType is empty after a plain single part or when no html part
                                // was read, and then the cleaned text is wrapped here.
                                htmlBody = ConvertToPlainHTML(htmlBody);
                            }

                        }
                        else
                        {
                            // When no HTML was found, the Body item's text is used and cleaned
                            // with the same substitutions.
                            body = mimeItem.Text;
                            // An empty or null item text leaves htmlBody empty, and the message
                            // body is then built from that empty string.
                            if (body != null && body != string.Empty)
                            {
                                body = body.Replace("=\r\n", string.Empty);
                                body = body.Replace("=3D\"", "=\"");
                                body = body.Replace("3D\"panel\"", string.Empty);
                                body = body.Replace("=2E", string.Empty);
                                body = body.Replace("=20>", string.Empty);
                                body = body.Replace("=20=\r\n=20>", " ");
                                body = body.Replace("=0A", string.Empty);
                                body = body.Replace("=0D", string.Empty);
                                body = body.Replace("=D5", string.Empty);
                                body = body.Replace("=85", string.Empty);
                                body = body.Replace("=3D\"", string.Empty);
                                body = body.Replace("=A0", string.Empty);
                                body = body.Replace("=C2=A0", string.Empty);
                                body = body.Replace("=0", string.Empty);
                                body = body.Replace("=C2=A0", string.Empty);
                                body = body.Replace("=0", string.Empty);
                                body = body.Replace("=9A", string.Empty);
                                body = body.Replace("=A9", string.Empty);
                                body = body.Replace("=A0", string.Empty);
                                body = body.Replace("=97", string.Empty);
                                body = body.Replace("wordpad\">", string.Empty);
                                // This branch also removes "=96", which the HTML cleanup above
                                // does not.
                                body = body.Replace("=96", string.Empty);
                                body = body.Replace("=2C", string.Empty);
                                body = body.Replace("=92", string.Empty);
                                body = body.Replace("=20", " ");
                                body = body.Replace("3D\"panel\" align=left " + System.Environment.NewLine, string.Empty);
                                // Text from this branch is always wrapped with ConvertToPlainHTML,
                                // whatever bodyType holds.
                                htmlBody = ConvertToPlainHTML(body);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }


                // Linked resources are only added when the body references cid images. An image
                // whose data fails to decode is skipped on its own.
                if (htmlBody.Contains("<img src=\"cid:"))
                {
                    // On the DXL path the list holds hotspot and picture entries. On the MIME path
                    // it holds only the hotspot entries, if there are any.
                    foreach (SubSubAttachment sa in sSAList)
                    {
                        try
                        {
                            // The stored text is decoded from base64 into a new MemoryStream. The
                            // media type is "image/" followed by the value returned by ImageType.
                            Aspose.Email.Mail.LinkedResource addResource = new Aspose.Email.Mail.LinkedResource(new MemoryStream(Convert.FromBase64String(sa.GetData())), "image/" + sa.ImageType());
                            // The content ID must equal the cid written into the img tag, which
                            // was built from the same ContentID call.
                            addResource.ContentId = sa.ContentID();
                            msg.LinkedResources.Add(addResource);
                        }
                        catch (Exception exx) { }
                    }
                }
                // For bodies that carry "objHtml" images, the image list is rebuilt from the rich
                // text of every item named "Body". This replaces the earlier list.
                if (htmlBody.Contains("<IMG class=objHtml src=\""))
                {
                    // The check above is case-sensitive and looks for the exact text "<IMG
                    // class=objHtml src=\"", which is separate from the cid check.
                    string richTextData = string.Empty;
                    foreach (System.Xml.XmlNode item in xmldoc.GetElementsByTagName("item"))
                    {
                        // An item without a name attribute makes GetNamedItem return null and this
                        // lookup throw, and no catch in this block handles it.
                        if (item.Attributes.GetNamedItem("name").InnerText == "Body")
                        {
                            // Each Body item adds its first child's inner XML plus a closing
                            // paragraph tag, passed through RepairHTML, and the pieces are joined
                            // in document order.
                            richTextData = richTextData + RepairHTML(item.FirstChild.InnerXml + "</p>");
                        }
                    }
                    // GetImages builds a new list from the gathered text. Resources already added
                    // to msg.LinkedResources above stay on the message.
                    sSAList = GetImages(richTextData);
                    foreach (SubSubAttachment sa in sSAList)
                    {
                        try
                        {
                            Aspose.Email.Mail.LinkedResource addResource = new Aspose.Email.Mail.LinkedResource(new MemoryStream(Convert.FromBase64String(sa.GetData())), "image/" + sa.ImageType());
                            addResource.ContentId = sa.ContentID();
                            msg.LinkedResources.Add(addResource);
                        }
                        catch (Exception exx) { }
                    }
                }

                // The body is always passed through div with the marker "xxxx" before it is set on
                // the message.
                msg.HtmlBody = div(htmlBody, "xxxx");

                // This step is reached only when the body steps above finish without an exception
                // leaving the method.
                session.ConvertMime = true;

                #region BCC

                // Any exception in this block leaves msg.Bcc at its default, and the method goes
                // on with CC.
                try
                {
                    string emailaddress = string.Empty;
                    string friendlyName = string.Empty;
                    // When GetItemValue returns null, obj stays null. The rebuild step below then
                    // iterates a null array and throws, so msg.Bcc is not set.
                    object[] obj = null;
                    if (notesDoc.GetItemValue("bcc") != null)
                    {
                        obj = (object[])notesDoc.GetItemValue("bcc");

                        // foreach casts every value to string. A value of another type throws an
                        // InvalidCastException and ends the whole block.
                        foreach (string objstring in obj)
                        {
                            // Hierarchical names lose "CN=" and have "/O=" changed to "/DC=". If
                            // no "@" is present, every "/" becomes "@". For example,
                            // "CN=User/O=Org" becomes "User@DC=Org".
                            if (objstring.StartsWith("CN="))
                            {
                                friendlyName = objstring.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                                if (friendlyName.IndexOf('@') < 0)
                                {
                                    // Every slash is replaced, so extra name levels give several @
                                    // signs. For example, "CN=A/OU=X/O=B" becomes "A@OU=X@DC=B".
                                    friendlyName = friendlyName.Replace('/', '@');
                                }
                                // For example, the values "CN=A/O=B" and "CN=C/O=D" build ",
                                // A@DC=B, C@DC=D" before trimming.
                                emailaddress = emailaddress + ", " + friendlyName;
                            }
                            else
                            {
                                emailaddress = emailaddress + ", " + objstring;
                            }
                        }
                        // The entries are joined as ", x", so TrimStart removes the leading comma
                        // but keeps the space. For example, ", a, b" becomes " a, b".
                        emailaddress = emailaddress.TrimEnd(new char[] { '.', ',' });
                        emailaddress = emailaddress.TrimStart(new char[] { '.', ',', ';' });
                    }
                    // The list is rebuilt when it came out empty, or when there are more entries
                    // than comma-separated parts plus one.
                    if (emailaddress == string.Empty || (obj.Length > emailaddress.Split(',').Length + 1))
                    {
                        // The rebuild repeats the same conversion on a fresh read of the item. For
                        // example, three plain entries give " a, b, c", which splits into three
                        // parts, and 3 > 4 is false, so no rebuild happens for them.
                        emailaddress = string.Empty;
                        obj = (object[])notesDoc.GetItemValue("bcc");
                        foreach (string objstring in obj)
                        {
                            if (objstring.StartsWith("CN="))
                            {
                                friendlyName = objstring.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                                if (friendlyName.IndexOf('@') < 0)
                                {
                                    friendlyName = friendlyName.Replace('/', '@');
                                }
                                emailaddress = emailaddress + ", " + friendlyName;
                            }
                            else
                            {
                                emailaddress = emailaddress + ", " + objstring;
                            }
                        }
                        emailaddress = emailaddress.TrimEnd(new char[] { '.', ',' });
                        emailaddress = emailaddress.TrimStart(new char[] { '.', ',', ';' });
                    }
                    // As a last resort, the item's text form is used, with the same CN conversion
                    // applied.
                    if (emailaddress == string.Empty)
                    {
                        // GetFirstItem returns null when no bcc item exists. Reading Text then
                        // throws into the catch below.
                        emailaddress = notesDoc.GetFirstItem("bcc").Text;
                        // Only the start of the whole text is checked, so the text is converted as
                        // one string when its first name is hierarchical.
                        if (emailaddress.StartsWith("CN="))
                        {
                            emailaddress = emailaddress.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                            if (emailaddress.IndexOf('@') < 0)
                            {
                                emailaddress = emailaddress.Replace('/', '@');
                            }
                        }
                    }

                    // The joined text, including its leading space, is assigned as a single
                    // string.
                    msg.Bcc = emailaddress;
                }
                catch (Exception malException)
                {

                }
                #endregion

                #region CC


                // Repeats the Bcc steps on the cc item. A failure here leaves msg.CC at its
                // default and does not affect the other recipients.
                try
                {
                    string emailaddress = string.Empty;
                    string friendlyName = string.Empty;
                    object[] obj = null;
                    if (notesDoc.GetItemValue("cc") != null)
                    {
                        obj = (object[])notesDoc.GetItemValue("cc");

                        foreach (string objstring in obj)
                        {
                            if (objstring.StartsWith("CN="))
                            {
                                friendlyName = objstring.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                                if (friendlyName.IndexOf('@') < 0)
                                {
                                    friendlyName = friendlyName.Replace('/', '@');
                                }
                                emailaddress = emailaddress + ", " + friendlyName;
                            }
                            else
                            {
                                emailaddress = emailaddress + ", " + objstring;
                            }
                        }
                        emailaddress = emailaddress.TrimEnd(new char[] { '.', ',' });
                        emailaddress = emailaddress.TrimStart(new char[] { '.', ',', ';' });
                    }
                    if (emailaddress == string.Empty || (obj.Length > emailaddress.Split(',').Length + 1))
                    {
                        emailaddress = string.Empty;
                        obj = (object[])notesDoc.GetItemValue("cc");

                        foreach (string objstring in obj)
                        {
                            if (objstring.StartsWith("CN="))
                            {
                                friendlyName = objstring.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                                if (friendlyName.IndexOf('@') < 0)
                                {
                                    friendlyName = friendlyName.Replace('/', '@');
                                }
                                emailaddress = emailaddress + ", " + friendlyName;
                            }
                            else
                            {
                                emailaddress = emailaddress + ", " + objstring;
                            }
                        }
                        emailaddress = emailaddress.TrimEnd(new char[] { '.', ',' });
                        emailaddress = emailaddress.TrimStart(new char[] { '.', ',', ';' });
                    }
                    if (emailaddress == string.Empty)
                    {
                        emailaddress = notesDoc.GetFirstItem("cc").Text;
                        if (emailaddress.StartsWith("CN="))
                        {
                            emailaddress = emailaddress.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                            if (emailaddress.IndexOf('@') < 0)
                            {
                                emailaddress = emailaddress.Replace('/', '@');
                            }
                        }
                    }


                    // Set only when every step above completed.
                    msg.CC = emailaddress;
                }
                catch (Exception malException)
                {
                }

                #endregion

                try
                {
                    // GetFirstItem is only used to test for presence. The value passed to
                    // ConvertToPlainHTML comes from GetItemValue.
                    if (notesDoc.GetFirstItem("Subject") != null)
                        msg.Subject = ConvertToPlainHTML(notesDoc.GetItemValue("Subject"));
                    else
                        msg.Subject = string.Empty;
                }
                catch (Exception malException)
                { }

                #region FROM

                // A failure in this block leaves msg.From at its default without stopping the rest
                // of the method.
                try
                {
                    string strFrom = string.Empty;
                    if (notesDoc.GetItemValue("From") != null)
                    {
                        strFrom = ConvertToPlainHTML(notesDoc.GetItemValue("From"));
                        // A hierarchical From name is replaced by the INetFrom value.
                        if (strFrom.StartsWith("CN="))
                        {
                            // INetFrom is used without any check. If it converts to an empty
                            // string, the From item's text is used below.
                            strFrom = ConvertToPlainHTML(notesDoc.GetItemValue("INetFrom"));
                        }
                    }
                    if (strFrom == string.Empty)
                    {
                        // This runs whenever strFrom is empty, whether From was null or converted
                        // to an empty string.
                        strFrom = notesDoc.GetFirstItem("From").Text;
                        if (strFrom.StartsWith("CN="))
                        {
                            // Unlike the recipient conversion, "/O=" here becomes "@" directly.
                            // For example, "CN=User/O=Org" becomes "User@Org".
                            strFrom = strFrom.Replace("CN=", string.Empty).Replace("/O=", "@");
                        }
                    }


                    msg.From = strFrom;
                }
                catch (Exception malException)
                {

                }
                #endregion

                #region TO
                // Repeats the Bcc steps on the SendTo item. The Date region sits inside this try,
                // so a failure while building To skips both date attempts in it.
                try
                {
                    string emailaddress = string.Empty;
                    string friendlyName = string.Empty;
                    object[] obj = null;
                    if (notesDoc.GetItemValue("SendTo") != null)
                    {
                        obj = (object[])notesDoc.GetItemValue("SendTo");

                        foreach (string objstring in obj)
                        {
                            if (objstring.StartsWith("CN="))
                            {
                                friendlyName = objstring.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                                if (friendlyName.IndexOf('@') < 0)
                                {
                                    friendlyName = friendlyName.Replace('/', '@');
                                }
                                emailaddress = emailaddress + ", " + friendlyName;
                            }
                            else
                            {
                                emailaddress = emailaddress + ", " + objstring;
                            }
                        }
                        emailaddress = emailaddress.TrimEnd(new char[] { '.', ',' });
                        emailaddress = emailaddress.TrimStart(new char[] { '.', ',', ';' });
                    }
                    if (emailaddress == string.Empty || (obj.Length > emailaddress.Split(',').Length + 1))
                    {
                        emailaddress = string.Empty;
                        obj = (object[])notesDoc.GetItemValue("SendTo");

                        foreach (string objstring in obj)
                        {
                            if (objstring.StartsWith("CN="))
                            {
                                friendlyName = objstring.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                                if (friendlyName.IndexOf('@') < 0)
                                {
                                    friendlyName = friendlyName.Replace('/', '@');
                                }
                                emailaddress = emailaddress + ", " + friendlyName;
                            }
                            else
                            {
                                emailaddress = emailaddress + ", " + objstring;
                            }
                        }
                        emailaddress = emailaddress.TrimEnd(new char[] { '.', ',' });
                        emailaddress = emailaddress.TrimStart(new char[] { '.', ',', ';' });
                    }
                    if (emailaddress == string.Empty)
                    {
                        emailaddress = notesDoc.GetFirstItem("SendTo").Text;
                        if (emailaddress.StartsWith("CN="))
                        {
                            emailaddress = emailaddress.Replace("CN=", string.Empty).Replace("/O=", "/DC=");
                            if (emailaddress.IndexOf('@') < 0)
                            {
                                emailaddress = emailaddress.Replace('/', '@');
                            }
                        }
                    }

                    // The date is only attempted after To has been assigned.
                    msg.To = emailaddress;

                    #region Date
                    try
                    {
                        // PostedDate is tried first, and $PublicationDate is used when PostedDate
                        // cannot be parsed.
                        msg.Date = Convert.ToDateTime(ConvertToPlainHTML(notesDoc.GetItemValue("PostedDate")));
                    }
                    catch (Exception malException)
                    {
                        // If $PublicationDate also fails to parse, the exception reaches the outer
                        // catch. msg.To has already been set by then.
                        msg.Date = Convert.ToDateTime(ConvertToPlainHTML(notesDoc.GetItemValue("$PublicationDate")));
                    }
                    #endregion
                }
                catch (Exception malException)
                {

                }


                #endregion

                // This try stands outside the To block, so PostedDate is still attempted when
                // building To failed.
                try
                {
                    // PostedDate is applied again here, so it overrides the $PublicationDate value
                    // whenever it parses.
                    msg.Date = Convert.ToDateTime(ConvertToPlainHTML(notesDoc.GetItemValue("PostedDate")));
                }
                catch (Exception malException)
                {
                }


                #region Attachments
                try
                {
                    // Attachments are looked for only when HasEmbedded is true, and only in items
                    // whose name equals "$FILE" exactly, with case counted.
                    if (notesDoc.HasEmbedded)
                    {
                        object[] myobj = (object[])notesDoc.Items;
                        string fileName = string.Empty;
                        for (int i = 0; i < myobj.Length; ++i)
                        {
                            Domino.NotesItem notesItem = (Domino.NotesItem)myobj[i];
                            if (notesItem.Name.Equals("$FILE"))
                            {
                                // Each value is an attachment name passed to GetAttachment.
                                // Several $FILE items each add their own values.
                                object[] objs = (object[])notesItem.Values;

                                for (int j = 0; j < objs.Length; ++j)
                                {
                                    // A failure on one attachment is caught here, so the remaining
                                    // values are still processed.
                                    try
                                    {
                                        // Only the file name of each attachment is kept. The full
                                        // path must lie inside the temp folder and be longer than
                                        // it, otherwise the attachment is skipped.
                                        string tempFolder = Path.GetFullPath(Path.GetTempPath());
                                        // Path.GetFileName drops any directory part of the stored
                                        // name. For example, "a/b.txt" becomes "b.txt".
                                        string attachmentName = Path.GetFileName(notesDoc.GetAttachment(objs[j].ToString()).Name);
                                        fileName = Path.GetFullPath(Path.Combine(tempFolder, attachmentName));
                                        // For example, a name of ".." resolves to the temp
                                        // folder's parent, which does not start with the temp
                                        // path, so that attachment is skipped.
                                        if (string.IsNullOrEmpty(attachmentName) || !fileName.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase) || fileName.Length <= tempFolder.Length)
                                        {
                                            continue;
                                        }
                                        // The file is extracted into the temp folder, the
                                        // attachment is created from that file path, and the
                                        // file is then deleted.
                                        notesDoc.GetAttachment(objs[j].ToString()).ExtractFile(fileName);
                                        msg.AddAttachment(new Attachment(fileName));
                                        // Each file is deleted right after its attachment is
                                        // created, before the next value is extracted.
                                        File.Delete(fileName);
                                    }
                                    catch (Exception ex)
                                    { }
                                }
                            }
                        }
                    }

                    // The conversion happens after all attachments are added. The has-attachment
                    // flag is set only when at least one was added.
                    mapiMsg = Aspose.Email.Outlook.MapiMessage.FromMailMessage(msg);
                    if (msg.Attachments.Count > 0)
                    {
                        // Both branches set the origin flag. This branch also sets the
                        // has-attachment flag after it.
                        mapiMsg.SetMessageFlags(MapiMessageFlags.MSGFLAG_ORIGIN_INTERNET);
                        mapiMsg.SetMessageFlags(MapiMessageFlags.MSGFLAG_HASATTACH);
                    }
                    else
                    {
                        mapiMsg.SetMessageFlags(MapiMessageFlags.MSGFLAG_ORIGIN_INTERNET);
                    }

                    #region Delivery Time
                    try
                    {
                        // mapiMsg is already the converted message here, so these times are set on
                        // the returned object.
                        mapiMsg.DeliveryTime = Convert.ToDateTime(ConvertToPlainHTML(notesDoc.GetItemValue("PostedDate")));
                    }
                    catch (Exception malException)
                    {
                        // The catch repeats the same parse. If that fails again, the exception
                        // reaches the outer catch and ClientSubmitTime is not set.
                        mapiMsg.DeliveryTime = Convert.ToDateTime(ConvertToPlainHTML(notesDoc.GetItemValue("PostedDate")));
                    }
                    #endregion

                    #region ClientSubmitTime
                    try
                    {
                        // A parse failure here only leaves ClientSubmitTime unset. The flags and
                        // delivery time set above stay in place.
                        mapiMsg.ClientSubmitTime = Convert.ToDateTime(ConvertToPlainHTML(notesDoc.GetItemValue("PostedDate")));
                    }
                    catch (Exception malException)
                    {
                    }
                    #endregion


                }
                catch (Exception exc)
                { }

                #endregion


            }

            // If an error occurs before the conversion, the empty message created at the start is
            // returned.
            return mapiMsg;
        }
    }
}
