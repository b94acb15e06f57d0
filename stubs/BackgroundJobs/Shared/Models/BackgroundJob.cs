// Stand-in for the maker's BackgroundJobs library: one recurring job of the server and how it last ran.
namespace BackgroundJobs.Shared.Models;

public class BackgroundJob
{
    public string Name { get; set; } = "";
    public bool IsRunning { get; set; }
    public DateTime? LastRun { get; set; }
    public DateTime? NextRun { get; set; }
    /// <summary>Why the last run failed; null when it succeeded or never ran.</summary>
    public string? LastError { get; set; }
}
