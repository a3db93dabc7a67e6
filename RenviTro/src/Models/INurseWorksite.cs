/*
 * Worksite entry with branch, client and worksite ids, a client code, names, a long account
 * number, and MSP and active flags.
 */
namespace RenviTro.Models
{
    public interface INurseWorksite
    {
         int BranchId { get; set; }
         int Location { get; set; }
         string ClientCode { get; set; }
         string Name { get; set; }
         long AccountNumber { get; set; }
         bool IsMspClient { get; set; }
         int ClientId { get; set; }
         int WorksiteId { get; set; }
         string DisplayName { get; set; }
         bool IsActive { get; set; }
    }
}
