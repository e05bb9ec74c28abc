using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace NordeLix
{
    public partial class NSFUtility
    {
        // Repeated calendar entries seen so far, by subject and weekdays (weeklyEntryCount) and
        // by subject and attendees (eventCount), so each later one takes its own occurrence.
        private Hashtable weeklyEntryCount = new Hashtable();
        private Hashtable eventCount = new Hashtable();

        /// <summary>The first value as a date, moved by the given number of days.</summary>
        private DateTime AddDays(object values, int days)
        {
            return Convert.ToDateTime(((object[])values)[0]).AddDays(days);
        }

        /// <summary>
        /// An item's values, or a string, as text for an html body: values are joined by line
        /// breaks, and text of several lines is encoded with a br tag for each break. A one-line
        /// value stays as it is.
        /// </summary>
        private string ConvertToPlainHTML(object value)
        {
            string text = value is object[] values ? string.Join(Environment.NewLine, values.Select(v => Convert.ToString(v))) : Convert.ToString(value);
            if (text.IndexOf('\n') < 0)
            {
                return text;
            }
            return WebUtility.HtmlEncode(text.Replace("\r\n", "\n")).Replace("\n", "<br />");
        }

        /// <summary>Closes the tags that the html leaves open.</summary>
        private string RepairHTML(string html)
        {
            HtmlDocument document = new HtmlDocument { OptionFixNestedTags = true, OptionAutoCloseOnEnd = true };
            document.LoadHtml(html);
            return document.DocumentNode.OuterHtml;
        }

        /// <summary>The base64 gif, jpeg and png images of rich text, in their order.</summary>
        private List<SubSubAttachment> GetImages(string richText)
        {
            List<SubSubAttachment> images = new List<SubSubAttachment>();
            foreach (Match image in Regex.Matches(richText, @"<(gif|jpeg|png)>([^<]*)</\1>"))
            {
                images.Add(new SubSubAttachment(image.Groups[1].Value, "image" + images.Count, image.Groups[2].Value.Trim(), null, string.Empty));
            }
            return images;
        }

        private string div(string html, string id)
        {
            return "<div id=\"" + id + "\">" + html + "</div>";
        }
    }
}
