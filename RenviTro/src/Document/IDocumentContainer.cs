/*
 * Exposes a read-only DocumentContainer through the Dock property.
 */
namespace RenviTro.Document
{
   public interface IDocumentContainer
    {
        DocumentContainer Dock { get;  } 
    }
}
