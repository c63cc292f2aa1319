/*
 * Pairs a file name with its bytes; the record carries image bytes together with a content type
 * and download name.
 */
namespace ElleTra.Application.Models
{
    public class FileModel
    {

        public FileModel()
        {

        }

        public FileModel(string Nome, byte[] Bytes)
        {
            this.Nome = Nome;
            this.Bytes = Bytes;
        }

        public string? Nome { get; set; }
        public byte[]? Bytes { get; set; }
    }


    public record ImageFileModel(byte[] Bytes, string ContentType, string FileDownloadName);

}
