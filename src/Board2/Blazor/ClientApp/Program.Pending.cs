using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

// Entry point while Program.cs sits out of the build; removed when Program.cs comes back.
internal class PendingProgram
{
    private static async Task Main(string[] args) => await WebAssemblyHostBuilder.CreateDefault(args).Build().RunAsync();
}
