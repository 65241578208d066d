/*
 * Sets up the web host: Radzen server-side components, controllers that need a signed-in user,
 * four database contexts sharing one connection string, cookie-based Identity, the app's scoped
 * services and a daily e-mail worker. It then adds the middleware and maps the endpoints.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Radzen;
using SCADAWEB;
using SCADAWEB.Components;
using SCADAWEB.Data;
using SCADAWEB.Filters;
using SCADAWEB.Models;
using SCADAWEB.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
// Every controller, the report download included, gets a filter built from a policy that requires
// an authenticated user.
builder.Services.AddControllers(options =>
    options.Filters.Add(new ApplicationAuthorizeFilter(new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build())));
builder.Services.AddRadzenComponents();
builder.Services.AddRadzenCookieThemeService(options =>
{
    options.Name = "SCADAWEBTheme";
    options.Duration = TimeSpan.FromDays(365);
});
builder.Services.AddHttpContextAccessor();

// One setting, DatabaseProvider, moves all four contexts from SQL Server to SQLite.
void UseDatabase(DbContextOptionsBuilder options)
{
    var connectionString = builder.Configuration.GetConnectionString("SCADAConnection");
    // Only the exact value "Sqlite" selects SQLite; any other value or a missing setting uses SQL
    // Server.
    if (builder.Configuration["DatabaseProvider"] == "Sqlite")
        options.UseSqlite(connectionString);
    else
        options.UseSqlServer(connectionString);
}
builder.Services.AddDbContext<SCADAContext>(UseDatabase);
builder.Services.AddDbContext<SCADASettingsContext>(UseDatabase);
builder.Services.AddDbContext<UserNotificationsContext>(UseDatabase);
builder.Services.AddDbContext<ApplicationIdentityDbContext>(UseDatabase);

builder.Services.AddIdentity<ApplicationUser, ApplicationRole>()
    .AddEntityFrameworkStores<ApplicationIdentityDbContext>()
    .AddDefaultTokenProviders();
// Unauthenticated requests are sent to /login, and the return address goes in a redirectUrl query
// parameter.
builder.Services.ConfigureApplicationCookie(options =>
{
    options.LoginPath = "/login";
    options.ReturnUrlParameter = "redirectUrl";
});
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddScoped<SecurityService>();
builder.Services.AddScoped<AuthenticationStateProvider, ApplicationAuthenticationStateProvider>();

builder.Services.AddScoped<SCADAService>();
builder.Services.AddScoped<SCADASettingsService>();
builder.Services.AddScoped<UserNotificationsService>();
builder.Services.AddScoped<ModbusService>();
// Registered as a singleton, so one instance serves every user and request for the app's lifetime.
builder.Services.AddSingleton<ISim7600Service, Sim7600Service>();
builder.Services.AddScoped<IEmailService, SmtpEmailService>();
builder.Services.AddScoped<IDailyEmailReportService, DailyEmailReportService>();
// The worker is started and stopped with the host rather than by any request.
builder.Services.AddHostedService<DailyEmailReportWorker>();

var app = builder.Build();

app.UseStaticFiles();
// Authentication must run before authorization so the user is known when the policy is checked.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

app.MapControllers();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();

public partial class Program
{
}
