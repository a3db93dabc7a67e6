// The document screens name a document DocumentModel; it is the Classification model, which
// carries every member they set and implements IDocumnet.
global using DocumentModel = RenviTro.Models.Classification;
