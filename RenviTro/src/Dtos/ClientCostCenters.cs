using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Cost center row exposed as public fields. ActiveInd flags whether it can still be chosen.
    /// </summary>
    public class ClientCostCenterDto
    {
        /// <summary>
        /// CostCenterId
        /// </summary>
        public int CostCenterId;
        /// <summary>
        /// CostCenterCd
        /// </summary>
        public string CostCenterCd;
        /// <summary>
        /// CostCenterDesc
        /// </summary>
        public string CostCenterDesc;
        /// <summary>
        /// ActiveInd
        /// </summary>
        public bool ActiveInd;
    }

    /// <summary>
    /// Wrapper for a client's cost center list.
    /// </summary>
    public class ClientCostCentersDto
    {
        /// <summary>
        /// Cost Centers
        /// </summary>
        public List<ClientCostCenterDto> CostCenters;
    }
}
