using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class StartTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    [Fact]
    public async Task ServerHostsTheClient()
    {
        var client = factory.CreateClient();

        var index = await client.GetStringAsync("/some/client/route");
        Assert.Contains("_framework/blazor.webassembly.js", index);

        var framework = await client.GetAsync("/_framework/blazor.webassembly.js");
        Assert.True(framework.IsSuccessStatusCode);
    }
}
