/*
 * Exposes the most recently constructed instance through the static Instance property and holds
 * one registered DocumentContainer in Dock; each new registration replaces the previous one.
 */
using RenviTro.Document;

namespace RenviTro.Document
{
    public class DocumentManagementContainer : IDocumentContainer
    {
        public static DocumentManagementContainer Instance { get; private set; }
        public DocumentContainer Dock { get; private set; }

        public DocumentManagementContainer()
        {
            // Every construction overwrites Instance, so only the latest object is reachable this
            // way.
            Instance = this;
        }

        public void ResisterContainer(DocumentContainer doc)
        {
            Dock = doc;
        }
    }
}
