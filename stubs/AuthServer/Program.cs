// Stands in for the server that the app talks to, on http://localhost:5080: the SOAP
// authentication service (Authenticate, Refresh, Logout), the reachability URL and password
// recovery. Its users and the tokens' key are in appsettings.json; issued tokens are kept in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://localhost:5080");
var app = builder.Build();
var users = app.Configuration.GetSection("Users").Get<User[]>();
var key = app.Configuration.GetSection("Key").Get<byte[]>();
var refreshTokens = new ConcurrentDictionary<string, bool>();

// Each token is random, sent AES-CBC-PKCS7 encrypted under a zero IV and base64 encoded.
string NewToken(bool refresh)
{
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    if (refresh)
        refreshTokens[token] = true;
    using var aes = Aes.Create();
    aes.Key = key;
    return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(token), new byte[16]));
}

app.MapGet("/check", () => Results.Ok());

app.MapGet("/Authentication/RecoverPassword", (string company, string user, string email) =>
{
    var found = users.Any(u => u.Company == company && u.Login == user && u.Email == email);
    var message = found ? $"The steps to restore your password have been sent to {email}." : "No user of that company has that e-mail.";
    return Results.Text(JsonSerializer.Serialize(new { Result = found, Message = message }), "application/json");
});

app.MapPost("/AuthenticationService.svc", async (HttpRequest request) =>
{
    var operation = (await XDocument.LoadAsync(request.Body, LoadOptions.None, default)).Root.Elements().Last().Elements().First();
    string Field(string name) => operation.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
    var op = operation.Name.LocalName;
    string result;
    if (op == "Authenticate")
    {
        var company = operation.Descendants().FirstOrDefault(e => e.Name.LocalName == "Key" && e.Value == "company")?.ElementsAfterSelf().First().Value;
        var user = users.FirstOrDefault(u => u.Company == company && u.Login == Field("Login"));
        var status = user == null || user.Password != Field("Password") ? "Failure" : user.Status == "Active" ? "Success" : user.Status;
        result = status == "Success"
            ? $"<a:AuthToken>{NewToken(false)}</a:AuthToken><a:RefreshToken>{NewToken(true)}</a:RefreshToken><a:Status>Success</a:Status>"
            : $"<a:Status>{status}</a:Status>";
    }
    else if (op == "Refresh")
    {
        result = refreshTokens.TryRemove(Field("Token"), out _)
            ? $"<a:AuthToken>{NewToken(false)}</a:AuthToken><a:HasSucceeded>true</a:HasSucceeded><a:RefreshToken>{NewToken(true)}</a:RefreshToken>"
            : "<a:HasSucceeded>false</a:HasSucceeded>";
    }
    else
    {
        result = $"<a:HasSucceeded>{(refreshTokens.TryRemove(Field("Token"), out _) ? "true" : "false")}</a:HasSucceeded>";
    }
    return Results.Text("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
        + $"<{op}Response xmlns=\"http://tempuri.org/\"><{op}Result xmlns:a=\"http://schemas.datacontract.org/2004/07/Authentication\">{result}</{op}Result></{op}Response>"
        + "</s:Body></s:Envelope>", "text/xml; charset=utf-8");
});

app.Run();

record User(string Company, string Login, string Password, string Email, string Status);
