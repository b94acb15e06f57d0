// Stand-in for the maker's BackgroundJobs library: the server's background jobs, as the admin sees them.
using BackgroundJobs.Shared.Models;

namespace BackgroundJobs.Shared.Interfaces;

public interface IBackgroundJobsService
{
    Task<List<BackgroundJob>> GetJobs();
}
