/*
 * Wraps raw image bytes for return.
 */
namespace RenviTro.Dtos
{
    public class ImageDto
    {
        /// <summary>
        /// Stores the array reference as given, without copying, and accepts null.
        /// </summary>
        public ImageDto(byte[] bytes)
        {
            Imageobject = bytes;
        }

        /// <summary>
        /// Always reports PNG, whatever the bytes hold.
        /// </summary>
        public string ContentType => "image/png";
        public byte[] Imageobject { get; set; }
    }
}
