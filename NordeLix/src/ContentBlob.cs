namespace NordeLix
{
    /// <summary>One block of a body's "_NewContent-" content: its file extension, header, data and two further values.</summary>
    public class ContentBlob
    {
        public readonly string FileExtension;
        public readonly string Header;
        public readonly string FileData;
        public readonly object Fourth;
        public readonly object Fifth;

        public ContentBlob(string fileExtension, string header, string fileData, object fourth, object fifth)
        {
            FileExtension = fileExtension;
            Header = header;
            FileData = fileData;
            Fourth = fourth;
            Fifth = fifth;
        }
    }
}
