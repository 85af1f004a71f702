// Stand-in of the promo app-list server, which can't be reached from here. It answers the apps of
// the asked category (parnet_id) from apps.json beside it, and serves the image files beside it.
// The scripts name the remote host; they reach this server through http_proxy.
using System.Text.Json;

var app = WebApplication.Create(args);
var folder = AppContext.BaseDirectory;

app.MapGet("/sandbox/mobileapps/apps/getCategory/", (string id) =>
{
    var apps = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(Path.Combine(folder, "apps.json")));
    return Results.Json(apps.Where(a => a["parnet_id"] == id));
});

app.MapGet("/sandbox/mobileapps/uploads/{file}", (string file) =>
{
    var path = Path.Combine(folder, Path.GetFileName(file));
    return File.Exists(path) ? Results.File(path, "image/png") : Results.NotFound();
});

app.Run();
