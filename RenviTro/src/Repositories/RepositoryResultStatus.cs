/*
 * Bit flags for a repository result: Success | Cached is 17, and Failure, being 0, must be tested
 * with == rather than HasFlag.
 */
using System;

namespace RenviTro.Repositories
{
    [Flags]
    public enum RepositoryResultStatus
    {
        Failure = 0,
        Success = 1,
        Cached = 16,
    }
}
