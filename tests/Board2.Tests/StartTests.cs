using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class StartTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    [Fact]
    public async Task ServerHostsTheClient()
    {
        // `dotnet run` starts it outside Development, where the client's files must be served too.
        var client = factory.WithWebHostBuilder(e => e.UseEnvironment("Production")).CreateClient();

        var index = await client.GetStringAsync("/some/client/route");
        Assert.Contains("_framework/blazor.webassembly.js", index);

        var framework = await client.GetAsync("/_framework/blazor.webassembly.js");
        Assert.True(framework.IsSuccessStatusCode);
    }
}
