/*
 * Supplies Blazor's current user by turning an application authentication state into a
 * ClaimsPrincipal. That state is loaded once and cached in a field: first from state persisted
 * under a fixed key, otherwise from SecurityService. In the second case a callback is registered
 * so the fetched state is persisted under the same key. Each call passes the resulting
 * AuthenticationState to SecurityService.InitializeAsync before returning it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using System.Security.Claims;
using SCADAWEB.Models;

namespace SCADAWEB;

public class ApplicationAuthenticationStateProvider(
    SecurityService securityService, PersistentComponentState persistentComponentState) : AuthenticationStateProvider
{
    const string AuthenticationStateKey = "SCADAWEB.AuthenticationState";

    ApplicationAuthenticationState authenticationState;

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var claimsIdentity = new ClaimsIdentity();

        // If fetching throws HttpRequestException, the identity keeps no claims and no
        // authentication type, so the user is treated as anonymous instead of the call failing.
        try
        {
            var state = await GetApplicationAuthenticationStateAsync();

            if (state.IsAuthenticated)
            {
                var claims = state.Claims.Select(c => new Claim(c.Type, c.Value));
                // Giving an authentication type is what makes the identity count as authenticated.
                claimsIdentity = new ClaimsIdentity(claims, "SCADAWEB");
            }
        }
        catch (HttpRequestException)
        {
            // Failed to authenticate with the server
        }

        var user = new ClaimsPrincipal(claimsIdentity);
        var authenticationState = new AuthenticationState(user);

        await securityService.InitializeAsync(authenticationState);

        return authenticationState;
    }

    async Task<ApplicationAuthenticationState> GetApplicationAuthenticationStateAsync()
    {
        if (authenticationState == null)
        {
            if (persistentComponentState.TryTakeFromJson<ApplicationAuthenticationState>(AuthenticationStateKey, out var state))
            {
                authenticationState = state;
            }
            else
            {
                authenticationState = await securityService.GetAuthenticationStateAsync();
                persistentComponentState.RegisterOnPersisting(PersistAuthenticationState, RenderMode.InteractiveAuto);
            }
        }

        return authenticationState;
    }

    Task PersistAuthenticationState()
    {
        if (authenticationState != null)
        {
            persistentComponentState.PersistAsJson(AuthenticationStateKey, authenticationState);
        }

        return Task.CompletedTask;
    }
}
