// Stand-in for the API server behind https://auth.example/v1/: a licence server that refuses every key, and
// the contents of stubs/Server/contents. Each request that it reads is logged on standard output.
using System.Globalization;
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
var folder = Path.Combine(AppContext.BaseDirectory, "contents");

app.MapPost("/v1/auth", (LicenseRequest license, HttpRequest request) =>
{
    Console.WriteLine($"auth: licenseKey={license.licenseKey} deviceType={license.deviceType} deviceID={license.deviceID} x-api-key={request.Headers["x-api-key"]}");
    return new { statusCode = "401", result = new { status = "refused", message = $"License key {license.licenseKey} is not valid" } };
});

app.MapGet("/v1/contents", (string id, HttpRequest request) =>
{
    Console.WriteLine($"contents: id={id}");
    var contents = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "contents.json"))).AsArray();
    foreach (var content in contents)
    {
        var file = new FileInfo(Path.Combine(folder, (string)content["fileName"]));
        content["fileSize"] = (file.Length / 1048576.0).ToString("0.####", CultureInfo.InvariantCulture);
        content["updatedAt"] = new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeMilliseconds();
        content["logo"] = $"{request.Scheme}://{request.Host}/v1/contents/{content["logo"]}";
    }
    return Results.Content(contents.ToJsonString(), "application/json");
});

app.MapGet("/v1/contents/{name}", (string name) => Results.File(Path.Combine(folder, name)));

app.Run();

record LicenseRequest(string licenseKey, string deviceType, string deviceID);
