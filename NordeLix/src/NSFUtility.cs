/*
 * Converts a Domino mail document into an Aspose MapiMessage. ToMapiMessage turns off the
 * session's MIME conversion, walks the document's Body MIME entity tree and writes headers,
 * content and boundaries as MIME text into a memory stream. It then loads that stream as a
 * MailMessage and converts it to MAPI. Documents without a Body MIME entity go instead to
 * ConvertMIMEToAsposeEmailFormat. Two string helpers decode RTF hex-escaped double-byte text and
 * cut "_NewContent-" marked sections out of an HTML body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Domino;


namespace NordeLix
{
    public partial class NSFUtility
    {
        /// <summary>
        /// ToMapiMessage sets this session's ConvertMime to false before reading MIME entities and
        /// back to true after a MIME-based conversion.
        /// </summary>
        private NotesSession session;

        private Hashtable htItemInfoBeforeConvert = new Hashtable();

        public NSFUtility(NotesSession session)
        {
            this.session = session;
        }

        //Parse attached RTF file content
        string RTFToText(string strData, string strEncoding)
        {
            // Encoding.GetEncoding throws for a name it does not know, so strEncoding must be a
            // valid encoding name.
            Encoding encFormat = Encoding.GetEncoding(strEncoding);

            // Each match is one double-byte character: two hex escapes such as \'b0\'a1.
            Regex rx = new Regex(@"\\\'\w\w\\\'\w\w");
            string[] strHex;

            byte[] bytText = new byte[2];

            Match m = rx.Match(strData);

            while (m.Success)
            {
                // Splitting a match such as \'b0\'a1 on \' gives an empty first element followed
                // by "b0" and "a1", so the hex pairs are at indexes 1 and 2.
                strHex = m.Value.Split(new[] { @"\'" }, StringSplitOptions.None);
                bytText[0] = (byte)Convert.ToInt32(strHex[1], 16);
                bytText[1] = (byte)Convert.ToInt32(strHex[2], 16);

                string tempStr = encFormat.GetString(bytText);
                // Replace swaps every copy of this escape pair in one pass, so a later match with
                // the same text finds nothing left to replace.
                strData = strData.Replace(m.Value, tempStr);
                m = m.NextMatch();
            }
            strData = strData.Replace(@"\\", @"\");
            // Removes control words such as \par or \fs20; because the letters and digits are
            // optional, a lone backslash also matches and is removed.
            Regex controlWord = new Regex(@"\\[a-zA-Z]*[0-9]*");

            m = controlWord.Match(strData);

            while (m.Success)
            {
                strData = strData.Replace(m.Value, string.Empty);
                m = m.NextMatch();
            }
            return strData;
        }

        private List<ContentBlob> ExtractContentBlobsFromBody(string sBody)
        {
            List<ContentBlob> contentBlobs = new List<ContentBlob>();
            // The loop ends when no further "_NewContent-" marker is found, or when any index step
            // throws and the catch breaks out.
            int idx1 = sBody.IndexOf("_NewContent-");
            while (idx1 > -1)
            {
                try
                {
                    sBody = sBody.Substring(idx1);
                    int idx2 = sBody.IndexOf("><");
                    string fileext, header, filedata;
                    // The text from the marker through the next "><" is kept, so the next
                    // occurrence of the same text can mark where this section's data ends.
                    string startsWith = sBody.Substring(0, (idx2) + 2);
                    sBody = sBody.Substring(idx2);

                    idx1 = sBody.IndexOf("content-location=", sBody.IndexOf("<head>"));
                    idx2 = sBody.IndexOf("content-type=\"");
                    // The value between content-location= (searched from <head> on) and
                    // content-type=" becomes the blob's name, with its quotes stripped.
                    fileext = sBody.Substring(idx1, (idx2 - idx1)).Replace("content-location=", string.Empty).Replace("\"", string.Empty);
                    sBody = sBody.Substring(idx2);

                    header = sBody.Substring(sBody.IndexOf('<') + 1, sBody.IndexOf('>') - sBody.IndexOf('<') - 1);
                    idx1 = sBody.IndexOf('>') + 5;
                    idx2 = sBody.IndexOf(startsWith);
                    // Data starts five characters past the first '>' after content-type and runs
                    // up to the next occurrence of startsWith.
                    filedata = sBody.Substring(idx1, idx2 - idx1);
                    sBody = sBody.Substring(idx1);

                    idx2 = filedata.LastIndexOf("'");
                    // Cuts the data just after its last apostrophe. If it has none, LastIndexOf
                    // gives -1 and the data becomes empty.
                    filedata = filedata.Substring(0, (idx2 + 1));
                    contentBlobs.Add(new ContentBlob(fileext, header, filedata, null, null));
                    // Moves six characters past the next "><" before searching for the next
                    // marker.
                    sBody = sBody.Substring(sBody.IndexOf("><") + 6);
                    idx1 = sBody.IndexOf("_NewContent-");
                }
                catch (Exception)
                {
                    // A malformed section stops extraction, and the blobs already collected are
                    // still returned.
                    break;
                }
            }
            return contentBlobs;
        }

        #region MIME Header & Body proccessing
        void RecursiveEntityRead(StreamWriter sw, NotesMIMEEntity mEntity)
        {
            try
            {
                string strRawData = null;
                string strBuiltMime = null;
                strRawData = mEntity.Headers;

                //Handle imaged through multipart/related
                if (!strRawData.Contains("multipart/related"))
                {
                    // MIME-Version: 1.0 is written before the headers unless they mention
                    // multipart/related.
                    sw.WriteLine("MIME-Version: 1.0");
                }
                sw.WriteLine(strRawData);
                // The blank line separates headers from body, as MIME requires.
                sw.WriteLine();
                strBuiltMime = mEntity.ContentAsText;

                if (strBuiltMime != null && strBuiltMime.Trim().Length > 0)
                {
                    sw.WriteLine(strBuiltMime);
                }

                //Check if there is further nested body entities
                NotesMIMEEntity entity = mEntity.GetFirstChildEntity();
                while (entity != null)
                {
                    // Child entities are written with their own boundary start and end by
                    // RecursiveEntityWrite.
                    RecursiveEntityWrite(sw, entity);
                    entity = entity.GetNextSibling();
                }
                sw.WriteLine(mEntity.BoundaryEnd);
                // Flushing pushes the buffered text into the memory stream before ToMapiMessage
                // rewinds and loads it.
                sw.Flush();
            }
            catch (System.Exception)
            {
            }
        }

        private void RecursiveEntityWrite(StreamWriter sw, NotesMIMEEntity mimeEntity)
        {
            try
            {
                string strRawData = null;
                string strContentType = mimeEntity.ContentType;

                strRawData = mimeEntity.Headers;

                // Binary content is re-encoded as base64 so it can be written as text. Headers are
                // read again because the encoding change alters them.
                if ((mimeEntity.Encoding == MIME_ENCODING.ENC_IDENTITY_BINARY))
                {
                    mimeEntity.EncodeContent((MIME_ENCODING.ENC_BASE64));
                    strRawData = mimeEntity.Headers;
                }
                sw.Write(mimeEntity.BoundaryStart);
                sw.WriteLine(strRawData);
                sw.WriteLine();
                sw.Write(mimeEntity.ContentAsText);

                // Only multipart entities have children to walk.
                if ((strContentType.StartsWith("multipart")))
                {
                    NotesMIMEEntity entity = mimeEntity.GetFirstChildEntity();
                    while (entity != null)
                    {
                        try
                        {
                            RecursiveEntityWrite(sw, entity);
                            entity = entity.GetNextSibling();
                        }
                        catch (System.Exception)
                        {
                        }
                    }                        
                }
                sw.Write(mimeEntity.BoundaryEnd);
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        public MapiMessage ToMapiMessage(NotesDocument Mail)
        {
            Aspose.Email.Mail.MailMessage msgIn = new Aspose.Email.Mail.MailMessage();

            //Set ConvertMime to false here for phase 1 of conversion
            session.ConvertMime = false;

            using (MemoryStream memStream = new MemoryStream())
            using (StreamWriter sw = new StreamWriter(memStream))
            {
                //Get MIME Entity
                NotesMIMEEntity mimeEntity = Mail.GetMIMEEntity("Body");

                //MIME Extraction Logic: Single document body and attachments in MIME Format           
                if (mimeEntity != null)
                {
                    while (mimeEntity != null)
                    {
                        RecursiveEntityRead(sw, mimeEntity);
                        mimeEntity = mimeEntity.GetNextSibling();
                    }
                    // The writer leaves the stream at its end, so it is rewound before loading.
                    memStream.Position = 0;
                    msgIn = Aspose.Email.Mail.MailMessage.Load(memStream);
                }

                    //MIME Extraction Logic: Html formatted multiple document images in non-MIME Format
                else
                {
                    return ConvertMIMEToAsposeEmailFormat(Mail);
                }
            }//end using memstream
            MapiMessage msgMapi = MapiMessage.FromMailMessage(msgIn);
            // Restores MIME conversion after the MIME-based path has finished reading.
            session.ConvertMime = true;
            return msgMapi;
        }
    }
}
