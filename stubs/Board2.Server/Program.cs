// Stand-in for the Board2 back end: hosts the built client and answers its API from memory.
using Board2.Server;

var builder = WebApplication.CreateBuilder(args);
builder.Services
    .AddHttpContextAccessor()
    .AddSingleton<Store>()
    .AddScoped<Session>();

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
// Uploaded files are served back at the path they were stored under.
app.MapGet("{**path}", (string path, Store store) =>
    store.Files.TryGetValue("/" + path, out var file) ? Results.File(file.Data, file.ContentType) : Results.NotFound())
    .Add(e => ((RouteEndpointBuilder)e).Order = 1);
app.MapServices(ApiServices.Types);
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program;
