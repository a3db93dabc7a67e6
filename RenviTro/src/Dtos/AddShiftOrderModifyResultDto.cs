/*
 * Result shapes for adding a shift: AddShiftResultDto carries error fields and an
 * AddShiftResultDataDto payload, which pairs an order-modify result (new IDs plus per-item modify
 * results) with a fulfillment result.
 */
using RenviTro.Dtos;

namespace RenviTro.Dtos
{
    public class AddShiftOrderModifyResultDto
    {
        /// <summary>
        /// Each ID is nullable, so an ID that was not returned stays null instead of 0.
        /// </summary>
        public int? NewWorksiteID { get; set; }
        public int? NewEventID { get; set; }
        public int? ListID { get; set; }
        public int? DvShiftID { get; set; }
        public AddShiftModifyResultsDto[] ModifyResults { get; set; }


    }

    public class AddShiftResultDataDto
    {
        public AddShiftOrderModifyResultDto OrderModifyResult { get; set; }
        public AddShiftFulfillmentResultDto FulFillmentResult { get; set; }

    }

    public class AddShiftResultDto
    {
        public string ErrorMsg { get; set; }
        public int ErrorReferenceNumber { get; set; }
        public string[] ErrorList { get; set; }
        public AddShiftResultDataDto Data { get; set; }
        public int DataType { get; set; }
    }
}
