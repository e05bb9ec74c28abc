using System.Xml;

namespace NordeLix
{
    /// <summary>An image of a document's rich text: its type, content ID, base64 data, the element it stands in, and its tags.</summary>
    public class SubSubAttachment
    {
        private readonly string imageType;
        private readonly string contentId;
        private readonly string data;
        private readonly XmlNode hotSpotElement;
        private readonly string tags;

        public SubSubAttachment(string imageType, string contentId, string data, XmlNode hotSpotElement, string tags)
        {
            this.imageType = imageType;
            this.contentId = contentId;
            this.data = data;
            this.hotSpotElement = hotSpotElement;
            this.tags = tags;
        }

        public string ImageType() => imageType;

        public string ContentID() => contentId;

        public string GetData() => data;

        public XmlNode GetHotSpotElement() => hotSpotElement;

        public string GetTags() => tags;
    }
}
