/*
 * Builds a Metadata object from a single call description string.
 */
using RenviTro.Dtos;

namespace RenviTro.Services
{
    public interface IMetadataBuilderService
    {
        Metadata CreateMetadata(string callDescription);
    }
}
