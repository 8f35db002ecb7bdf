/*
 * Pairs a Document with its downloaded content, held as bytes in Data or as a file location in
 * DataPath.
 */
namespace Garvelin.Core
{
    public class DocumentDownload
    {
        public Document Document { get; private set; }
        public byte[] Data { get; set; }

        public string DataPath { get; set; }

        public DocumentDownload(Document doc)
        {
            Document = doc;
        }

        public override string ToString()
        {
            return Document?.FileName;
        }
    }
}
