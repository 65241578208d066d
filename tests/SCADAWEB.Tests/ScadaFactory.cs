/*
 * Hosts the program in-process for tests, each factory on its own SQLite file in the temp folder.
 * That file is built from stubs/schema.sqlite.sql before the host starts. Test classes share one
 * factory through IClassFixture, so tests in a class see each other's rows. Clients come either
 * anonymous with redirects off, or signed in through the login form.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;

namespace SCADAWEB.Tests;

/// <summary>
/// The program as Program joins it, on a fresh SQLite database made from the stub schema.
/// </summary>
public class ScadaFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// Credentials of the admin account that the program is expected to seed.
    /// </summary>
    public const string AdminUser = "admin@scada.local";
    public const string AdminPassword = "Admin@123";

    private readonly string database = Path.Combine(Path.GetTempPath(), $"scada-test-{Guid.NewGuid():N}.db");

    public ScadaFactory()
    {
        using var connection = new SqliteConnection($"Data Source={database}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = File.ReadAllText(Path.Combine(RepositoryRoot, "stubs", "schema.sqlite.sql"));
        command.ExecuteNonQuery();
    }

    public static string RepositoryRoot { get; } = FindRoot();

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the folder of the test binaries to the first folder that holds a stubs
        // folder.
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            dir = dir.Parent;
        return dir.FullName;
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("DatabaseProvider", "Sqlite");
        // Pooling=False lets closed connections release the file, so Dispose can delete it.
        builder.UseSetting("ConnectionStrings:SCADAConnection", $"Data Source={database};Pooling=False");
    }

    public HttpClient Anonymous() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>
    /// A client that signed in through account/login with the given credentials.
    /// </summary>
    public async Task<HttpClient> SignedIn(string user = AdminUser, string password = AdminPassword)
    {
        var client = Anonymous();
        var response = await client.PostAsync("account/login?redirectUrl=%2F", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Username"] = user,
            ["Password"] = password
        }));
        // A successful sign-in redirects to the redirectUrl "/", and the client keeps the sign-in
        // cookie for later requests.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/", response.Headers.Location!.OriginalString);
        return client;
    }

    protected override void Dispose(bool disposing)
    {
        // The host stops first, and only then is the database file removed.
        base.Dispose(disposing);
        File.Delete(database);
    }
}
