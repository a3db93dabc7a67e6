using RenviTro.Models;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Request body reporting a completed shift that was not scheduled.
    /// </summary>
    public class AddShiftDto
    {
        public AddShift Options { get; set; }
        public Metadata Metadata { get; set; }

        public AddShiftDto(AddShift shift, Metadata metadata)
        {
            Options = shift;
            Metadata = metadata;
        }
    }

    /// <summary>
    /// One change the add-shift call made to the order; its fields are not read.
    /// </summary>
    public class AddShiftModifyResultsDto
    {
    }

    /// <summary>
    /// How the added shift was filled; its fields are not read.
    /// </summary>
    public class AddShiftFulfillmentResultDto
    {
    }
}
