/*
 * Converts Notes data into other formats. ToHtmlTable renders the children of an XML node as an
 * HTML table string. ToMapiContact copies a Notes contact document into an Aspose MapiContact and
 * returns it as a MapiMessage; the two methods do not call each other. ToMapiContact copies each
 * field in its own try block, so a failing item leaves only that field unset. It then builds the
 * work and home address text from the parts already set, adds any $FILE attachments through temp
 * files, and finally round-trips the contact through MSG in memory.
 */
namespace NordeLix
{
    #region
    using System;
    using System.IO;
    using System.Xml;

    using Domino;
    using Aspose.Email.Outlook;
    #endregion


    public partial class NSFUtility
    {

        #region XMl To Html..

        /// <summary>
        /// Builds the markup by string concatenation over the direct children of doc. Each child
        /// element named table becomes one tr, and each of its td children becomes a cell; all
        /// other children are skipped. Cell contents are the td's inner XML copied as is. With no
        /// table children the result is an empty table element, and an exception inside one child
        /// is swallowed so the loop goes on to the next child.
        /// </summary>
        string ToHtmlTable(System.Xml.XmlNode doc)
        {
            string htmlTable = @"<table>";
            System.Xml.XmlNodeList nodes = doc.ChildNodes;
            // These keep the previous cell's values between iterations, but each is reassigned for
            // every td before it is used.
            string bgcolor = string.Empty;
            string width = string.Empty;
            string colspan = string.Empty;
            foreach (System.Xml.XmlNode node in nodes)
            {
                try
                {
                    if (node.Name =="table")
                    {
                        htmlTable = htmlTable + @"<tr>";
                        XmlNodeList row = node.ChildNodes;
                        foreach (XmlNode r in row)
                        {
                            if (r.Name == "td")
                            {
                                // Missing attributes fall back to a white background, 5% width and
                                // a span of 1. Values go into the tag verbatim, without quotes:
                                // bgcolor="red" with no width gives bgcolor=red width=5%.
                                bgcolor = (r.Attributes.GetNamedItem("bgcolor")) != null ? (r.Attributes.GetNamedItem("bgcolor")).Value : "white";
                                width = (r.Attributes.GetNamedItem("width")) != null ? (r.Attributes.GetNamedItem("width")).Value : "5%";
                                colspan = (r.Attributes.GetNamedItem("colspan")) != null ? (r.Attributes.GetNamedItem("colspan")).Value : "1";
                                // A colspan that is not an integer is treated as 1.
                                if (int.TryParse(colspan, out int span) && span > 1)
                                {
                                    // Only spans above 1 get a colspan attribute. colspan="3"
                                    // yields <td colspan=3 bgcolor=white width=5%>, while "1", "0"
                                    // or "abc" take the branch below.
                                    htmlTable = htmlTable + @"<td colspan=" + colspan + @" bgcolor=" + bgcolor + @" width=" + width + @">";
                                }
                                else
                                {
                                    htmlTable = htmlTable + @"<td bgcolor=" + bgcolor + @" width=" + width + @">";
                                }
                                // The verbatim literal puts the inner XML on a new line after the
                                // opening tag, preceded by the literal's indentation spaces.
                                htmlTable = htmlTable + @"
                                            " + r.InnerXml;

                                htmlTable = htmlTable + @"</td>";
                            }
                        }
                        htmlTable = htmlTable + @"</tr>";
                    }
                }
                catch (Exception ex)
                {
                }
            }
            return htmlTable + @"</table>";
        }
        #endregion

        #region NSF to MapiContact

        /// <summary>
        /// Reads items of the Notes document by name and maps them onto a new contact. Each copy
        /// has its own try with an empty catch, so a missing item or a bad value leaves that
        /// property at its default while the rest continue. Some properties are written twice, and
        /// the later successful write wins. Attachment extraction and the final MSG conversion sit
        /// outside these blocks, so their exceptions reach the caller.
        /// </summary>
        public MapiMessage ToMapiContact(NotesDocument Mail)
        {
            MapiContact con = new MapiContact();
            try
            {
                // Body is passed through ConvertToPlainHTML on the raw item value; if that throws,
                // the contact has no body.
                con.Body = ConvertToPlainHTML(Mail.GetItemValue("Body"));
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Nickname is first taken from the Age item. The Nickname item below overwrites it
                // whenever that lookup succeeds, so the Age text remains only when it does not.
                con.NameInfo.Nickname = Mail.GetFirstItem("Age").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.ProfessionalInfo.CompanyName = Mail.GetFirstItem("Company").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.ProfessionalInfo.Title = Mail.GetFirstItem("Jobtitle").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.ProfessionalInfo.DepartmentName = Mail.GetFirstItem("Department").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                // Location takes the State item, while the home and office states go into the
                // address parts further down.
                con.PersonalInfo.Location = Mail.GetFirstItem("State").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PersonalInfo.Notes = Mail.GetFirstItem("initcom").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.ProfessionalInfo.Assistant = Mail.GetFirstItem("Assistant").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.ProfessionalInfo.ManagerName = Mail.GetFirstItem("office").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.PersonalInfo.SpouseName = Mail.GetFirstItem("Spouse").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                // The business and primary numbers both come from the mobile item, so they end up
                // equal.
                con.Telephones.BusinessTelephoneNumber = Mail.GetFirstItem("mobile").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.Telephones.PrimaryTelephoneNumber = Mail.GetFirstItem("mobile").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.ElectronicAddresses.BusinessFax.FaxNumber = Mail.GetFirstItem("office_fax").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.Telephones.MobileTelephoneNumber = Mail.GetFirstItem("cellphone").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.Telephones.HomeTelephoneNumber = Mail.GetFirstItem("Homephone").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.ElectronicAddresses.HomeFax.FaxNumber = Mail.GetFirstItem("HomeFAX").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.PersonalInfo.PersonalHomePage = Mail.GetFirstItem("JobWeb").Text;
            }
            catch (Exception e)
            {

            }




            try
            {
                con.PhysicalAddresses.WorkAddress.PostalCode = Mail.GetFirstItem("OfficeZIP").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.WorkAddress.Country = Mail.GetFirstItem("OfficeCountry").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.HomeAddress.PostalCode = Mail.GetFirstItem("HomeZip").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.HomeAddress.Country = Mail.GetFirstItem("HomeCountry").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                // Convert.ToDateTime parses with the current culture, so the same text can give
                // different dates on different machines. Text it cannot parse, such as an empty
                // string, throws and leaves Birthday unset.
                con.Events.Birthday = Convert.ToDateTime(Mail.GetFirstItem("bdate").Text);
            }
            catch (Exception e)
            {

            }
            try
            {
                con.NameInfo.DisplayName = Mail.GetFirstItem("Fullname").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.Telephones.OtherTelephoneNumber = Mail.GetFirstItem("OtherPhone").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.Telephones.PagerTelephoneNumber = Mail.GetFirstItem("Pager").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                // Uses the same culture-dependent parsing as the birthday; an unparsable date
                // leaves the anniversary unset.
                con.Events.WeddingAnniversary = Convert.ToDateTime(Mail.GetFirstItem("weddingDate").Text);
            }
            catch (Exception e)
            {

            }



            try
            {
                con.NameInfo.Nickname = Mail.GetFirstItem("Nickname").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                // Lastname is read again further down with the same result, so Surname depends
                // only on that item.
                con.NameInfo.Surname = Mail.GetFirstItem("Lastname").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.WorkAddress.Street = Mail.GetFirstItem("OfficeStreetAddress").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.WorkAddress.City = Mail.GetFirstItem("OfficeCity").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.WorkAddress.StateOrProvince = Mail.GetFirstItem("OfficeState").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.HomeAddress.Street = Mail.GetFirstItem("homeStreet").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.HomeAddress.City = Mail.GetFirstItem("HomeCity").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.PhysicalAddresses.HomeAddress.StateOrProvince = Mail.GetFirstItem("HomeState").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.NameInfo.GivenName = Mail.GetFirstItem("Firstname").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                // Initials receive the whole Middlename text, not just its first letter.
                con.NameInfo.Initials = Mail.GetFirstItem("Middlename").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.NameInfo.Surname = Mail.GetFirstItem("Lastname").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                // The default address and Email1 both get InternetAddress, while OfficeEmail and
                // HomeEmail fill Email2 and Email3.
                con.ElectronicAddresses.DefaultEmailAddress.EmailAddress = Mail.GetFirstItem("InternetAddress").Text;
            }
            catch (Exception e)
            {

            }
            try
            {
                con.ElectronicAddresses.Email1.EmailAddress = Mail.GetFirstItem("InternetAddress").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.ElectronicAddresses.Email2.EmailAddress = Mail.GetFirstItem("OfficeEmail").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.ElectronicAddresses.Email3.EmailAddress = Mail.GetFirstItem("HomeEmail").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                // The assistant number reads otherphone, which differs from the OtherPhone item
                // used above only in case.
                con.Telephones.AssistantTelephoneNumber = Mail.GetFirstItem("otherphone").Text;
            }
            catch (Exception e)
            {

            }

            try
            {
                con.Telephones.Home2TelephoneNumber = Mail.GetFirstItem("homephone2").Text;
            }
            catch (Exception e) { }

            try
            {
                // The work address text is assembled from parts set above, so these steps must
                // stay after them. Example: Street "1 Main St", City "Springfield", State "IL",
                // Zip "62701" and Country "US" give 1 Main St, Springfield, IL  62701 (two spaces)
                // and US, each on its own line. A separator is added even when its part is empty.
                con.PhysicalAddresses.WorkAddress.Address = con.PhysicalAddresses.WorkAddress.Street;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.WorkAddress.Address += System.Environment.NewLine + con.PhysicalAddresses.WorkAddress.City;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.WorkAddress.Address += System.Environment.NewLine + con.PhysicalAddresses.WorkAddress.StateOrProvince;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.WorkAddress.Address += @"  " + con.PhysicalAddresses.WorkAddress.PostalCode;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.WorkAddress.Address += System.Environment.NewLine + con.PhysicalAddresses.WorkAddress.Country;
            }
            catch (Exception e) { }

            try
            {
                // The home address block is built the same way from the home parts, in the same
                // order and with the same separators.
                con.PhysicalAddresses.HomeAddress.Address = con.PhysicalAddresses.HomeAddress.Street;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.HomeAddress.Address += System.Environment.NewLine + con.PhysicalAddresses.HomeAddress.City;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.HomeAddress.Address += System.Environment.NewLine + con.PhysicalAddresses.HomeAddress.StateOrProvince;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.HomeAddress.Address += @"  " + con.PhysicalAddresses.HomeAddress.PostalCode;
            }
            catch (Exception e) { }

            try
            {
                con.PhysicalAddresses.HomeAddress.Address += System.Environment.NewLine + con.PhysicalAddresses.HomeAddress.Country;
            }
            catch (Exception e) { }

            try
            {
                con.ElectronicAddresses.UseAutocomplete = true;
            }
            catch (Exception ex)
            {
            }

            #region Adding Attachments
            // Attachments are copied only when the document reports embedded objects. Each value
            // of a $FILE item is treated as an attachment name. That name is looked up with
            // GetAttachment, extracted to the temp folder and read back as bytes.
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        foreach (object att in (object[])item.Values)
                        {
                            string attName = Mail.GetAttachment(att.ToString()).Name;
                            // GetFileName keeps only the last path segment of the attachment name,
                            // so the extracted file lands directly in the temp folder. Each file
                            // is deleted right after it is read, so two attachments with the same
                            // name are never on disk at once.
                            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(attName));
                            Mail.GetAttachment(att.ToString()).ExtractFile(tempFile);
                            // The attachment is stored under its Notes name, not under the temp
                            // path.
                            con.Attachments.Add(attName, File.ReadAllBytes(tempFile));
                            File.Delete(tempFile);
                        }
                    }
                }
            }
            #endregion

            MemoryStream stream = new MemoryStream();
            // The contact is written as MSG and read back into a MapiMessage from the start of the
            // stream. Everything set above reaches the result only through that format.
            con.Save(stream, ContactSaveFormat.Msg);
            // Save leaves the position at the end of the written data; without this rewind,
            // FromStream would start reading past the content.
            stream.Position = 0;
            return MapiMessage.FromStream(stream);
        }
        #endregion
    }
}
