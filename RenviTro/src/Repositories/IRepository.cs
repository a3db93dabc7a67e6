/*
 * Generic contract for turning a service call's ApiReturnData into a RepositoryResult through a
 * mapping delegate.
 */
using System;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public interface IRepository
    {
        /// <summary>
        /// TCacheWrapper appears in no parameter, so callers must write out all three type
        /// arguments; its new() constraint lets an implementation create one.
        /// </summary>
        Task<RepositoryResult<TResult>> GetInformationAsync<TResult, TServiceResult, TCacheWrapper>(
            Func<Task<ApiReturnData<TServiceResult>>> getServiceData,
            Func<TServiceResult, TResult> getResultDataFromServiceData, bool refreshData = false)
            where TResult : class
            where TCacheWrapper : class, ICacheWrapper<TResult>, new();
    }
}
