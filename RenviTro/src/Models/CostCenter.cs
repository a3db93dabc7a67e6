using RenviTro.Dtos;

namespace RenviTro.Models
{
    /// <summary>
    /// A cost center a shift or timecard can be charged to.
    /// </summary>
    public class CostCenter : ICostCenter
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// "CODE - Name", or whichever of the two is present.
        /// </summary>
        public string DisplayName => string.IsNullOrWhiteSpace(Code) ? Name : string.IsNullOrWhiteSpace(Name) ? Code : $"{Code} - {Name}";

        public CostCenter()
        {
        }

        public CostCenter(CostCenterDto costCenterDto)
        {
            Name = costCenterDto.CostCenterName;
            Id = costCenterDto.CostCenterId;
            Code = costCenterDto.CostCenterCode;
        }

        public CostCenter(ClientCostCenterDto costCenterDto)
        {
            Name = costCenterDto.CostCenterDesc;
            Id = costCenterDto.CostCenterId;
            Code = costCenterDto.CostCenterCd;
        }
    }
}
