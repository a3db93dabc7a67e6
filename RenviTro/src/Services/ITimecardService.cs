/*
 * Declares two timecard interfaces: one supplying two image streams, the other listing timecards,
 * fetching one by scheduleId and creating one from a PendingTimecard.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface ITimecardLogoImageGetter
    {
        System.IO.Stream GetTimecardImageStream();
        System.IO.Stream GetSignNotCapturedStream();
    }

    public interface ITimecardService
    {
        Task<ApiReturnData<GetTimecardsResponse>> GetTimecards();
        Task<ApiReturnData<Timecard>> GetTimecard(int scheduleId);
        Task<ApiReturnData<AddTimecardResultDto>> CreateTimecard(PendingTimecard timecard);
    }
}
