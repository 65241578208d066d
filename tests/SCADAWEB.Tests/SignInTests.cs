/*
 * Exercises sign-in, sign-out, the login redirect and the theme cookie over HTTP through
 * ScadaFactory's clients. These clients do not follow redirects, so each response's status and
 * Location are checked directly.
 */
using System.Net;

namespace SCADAWEB.Tests;

public class SignInTests : IClassFixture<ScadaFactory>
{
    private readonly ScadaFactory factory;

    public SignInTests(ScadaFactory factory) => this.factory = factory;

    [Fact]
    public async Task SeededAdminSignsInAndSeesTheHomePageWithTheSidebar()
    {
        var client = await factory.SignedIn();

        var home = await client.GetStringAsync("/");

        // The home page carries the sidebar's Device Manager entry and the name of the signed-in
        // user.
        Assert.Contains("Device Manager", home);
        Assert.Contains(ScadaFactory.AdminUser, home);
    }

    [Fact]
    public async Task WrongPasswordComesBackToTheLoginWithTheError()
    {
        var response = await factory.Anonymous().PostAsync("account/login?redirectUrl=%2Freport", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Username"] = ScadaFactory.AdminUser,
            ["Password"] = "wrong"
        }));

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // A failed sign-in goes back to the login with the error and the original redirectUrl, and
        // it sets no cookie.
        Assert.StartsWith("/login?error=Invalid%20user%20or%20password&redirectUrl=%2Freport", response.Headers.Location!.OriginalString);
        Assert.False(response.Headers.Contains("Set-Cookie"));
    }

    [Fact]
    public async Task AnonymousVisitorOfAProtectedPageIsSentToTheLogin()
    {
        var response = await factory.Anonymous().GetAsync("/device-configs");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // The protected path comes back escaped as redirectUrl, so the login can return there.
        Assert.EndsWith("/login?redirectUrl=%2Fdevice-configs", response.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task LogoutSignsOut()
    {
        var client = await factory.SignedIn();

        var logout = await client.GetAsync("Account/Logout");
        // The same client still carries whatever cookies it got. Being sent to the login
        // afterwards shows that the sign-in cookie was cleared.
        var afterwards = await client.GetAsync("/");

        Assert.Equal(HttpStatusCode.Redirect, logout.StatusCode);
        Assert.Equal(HttpStatusCode.Redirect, afterwards.StatusCode);
        Assert.Contains("/login?redirectUrl=", afterwards.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task TheThemeCookieChoosesTheTheme()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "/login");
        // The cookie is set by hand on the request, since the login page needs no sign-in.
        request.Headers.Add("Cookie", "SCADAWEBTheme=dark");

        var page = await (await factory.Anonymous().SendAsync(request)).Content.ReadAsStringAsync();

        // With the dark theme the page links Radzen's dark base stylesheet.
        Assert.Contains("_content/Radzen.Blazor/css/dark-base.css", page);
    }
}
