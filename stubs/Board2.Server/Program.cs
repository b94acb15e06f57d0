// Stand-in for the Board2 back end: hosts the built client and answers its API from memory.
using Board2.Server;
using Board2.Server.Content;
using Board2.Server.Feeds;

var builder = WebApplication.CreateBuilder(args);
// Serves the client's files from its build output, whatever the environment.
builder.WebHost.UseStaticWebAssets();
builder.Services
    .AddHttpContextAccessor()
    .AddSingleton<Store>()
    .AddScoped<Session>()
    .AddAccountsArea()
    .AddContentArea()
    .AddFeedsArea();

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
// Uploaded files are served back at the path they were stored under.
app.Use(async (context, next) =>
{
    var store = context.RequestServices.GetRequiredService<Store>();
    StoredFile? file;
    lock (store.Lock)
        store.Files.TryGetValue(context.Request.Path.Value ?? "", out file);
    if (file is null || !HttpMethods.IsGet(context.Request.Method))
        await next();
    else
        await Results.File(file.Data, file.ContentType).ExecuteAsync(context);
});
app.MapAccountsArea();
app.MapContentArea();
app.MapServices();
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program;
