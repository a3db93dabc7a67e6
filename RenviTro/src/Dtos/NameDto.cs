/*
 * Holds the parts of a person's name, each as a separate string.
 */
namespace RenviTro.Dtos
{
    public class NameDto
    {
        public string NickName { get; set; }
        public string Title { get; set; }
        public string Last { get; set; }
        public string Middle { get; set; }
        public string First { get; set; }
    }
}
