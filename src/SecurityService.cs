/*
 * Wraps UserManager and RoleManager for the account pages and holds the signed-in user for the
 * current scope. InitializeAsync must run first for Principal, User and ChangePassword to refer to
 * anyone, while GetAuthenticationStateAsync reads the HTTP request directly. User and role writes
 * go through Check, which turns a failed IdentityResult into an exception carrying Identity's own
 * messages. User saves first swap the posted roles for tracked role rows.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Models;

namespace SCADAWEB
{
    /// <summary>
    /// The signed-in user and the user and role management of the pages, through ASP.NET Core
    /// Identity.
    /// </summary>
    public class SecurityService
    {
        private readonly UserManager<ApplicationUser> userManager;
        private readonly RoleManager<ApplicationRole> roleManager;
        private readonly NavigationManager navigationManager;
        private readonly IHttpContextAccessor httpContextAccessor;

        public SecurityService(UserManager<ApplicationUser> userManager, RoleManager<ApplicationRole> roleManager, NavigationManager navigationManager, IHttpContextAccessor httpContextAccessor)
        {
            this.userManager = userManager;
            this.roleManager = roleManager;
            this.navigationManager = navigationManager;
            this.httpContextAccessor = httpContextAccessor;
        }

        public ApplicationUser User { get; private set; }

        public ClaimsPrincipal Principal { get; private set; }

        public bool IsAuthenticated() => Principal?.Identity?.IsAuthenticated == true;

        public async Task<bool> InitializeAsync(AuthenticationState result)
        {
            Principal = result.User;
            // User stays null when the principal is not authenticated or no account has its name.
            User = IsAuthenticated() ? await userManager.FindByNameAsync(Principal.Identity.Name) : null;

            return IsAuthenticated();
        }

        /// <summary>
        /// The user of the current request, read while the page is rendered on the server.
        /// </summary>
        public async Task<ApplicationAuthenticationState> GetAuthenticationStateAsync()
        {
            // HttpContext is null outside a request; the state then reports not authenticated,
            // with a null name and null claims.
            var user = httpContextAccessor.HttpContext?.User;

            return new ApplicationAuthenticationState
            {
                IsAuthenticated = user?.Identity?.IsAuthenticated == true,
                Name = user?.Identity?.Name,
                Claims = user?.Claims.Select(c => new ApplicationClaim { Type = c.Type, Value = c.Value }).ToList()
            };
        }

        public void Logout()
        {
            // A full page load to Account/Logout rather than an in-app route change.
            navigationManager.NavigateTo("Account/Logout", true);
        }

        public async Task<IEnumerable<ApplicationRole>> GetRoles()
        {
            return await roleManager.Roles.OrderBy(r => r.Name).ToListAsync();
        }

        public async Task<ApplicationRole> CreateRole(ApplicationRole role)
        {
            Check(await roleManager.CreateAsync(role));

            return role;
        }

        public async Task DeleteRole(string id)
        {
            // An unknown id throws before RoleManager is called.
            Check(await roleManager.DeleteAsync(await roleManager.FindByIdAsync(id) ?? throw new Exception("Role not found")));
        }

        public async Task<IEnumerable<ApplicationUser>> GetUsers()
        {
            // Roles is included so each user comes back with its roles loaded.
            return await userManager.Users.Include(u => u.Roles).OrderBy(u => u.UserName).ToListAsync();
        }

        public async Task<ApplicationUser> GetUserById(string id)
        {
            return await userManager.Users.Include(u => u.Roles).FirstOrDefaultAsync(u => u.Id == id);
        }

        /// <summary>
        /// The e-mail is the user name; the chosen roles are linked through the Roles navigation.
        /// </summary>
        public async Task<ApplicationUser> CreateUser(ApplicationUser user)
        {
            user.UserName = user.Email;
            // The posted roles are replaced by role rows loaded from the store by Id, so EF links
            // existing roles rather than inserting new ones.
            user.Roles = await TrackedRoles(user.Roles);
            Check(await userManager.CreateAsync(user, user.Password));

            return user;
        }

        public async Task<ApplicationUser> UpdateUser(string id, ApplicationUser user)
        {
            var existing = await GetUserById(id) ?? throw new Exception("User not found");

            existing.Email = user.Email;
            existing.Roles = await TrackedRoles(user.Roles);

            // An empty password saves only the e-mail and roles. Otherwise the password is reset
            // with a token generated on the spot, so no current password is needed, and that reset
            // saves the user as well.
            Check(string.IsNullOrEmpty(user.Password)
                ? await userManager.UpdateAsync(existing)
                : await userManager.ResetPasswordAsync(existing, await userManager.GeneratePasswordResetTokenAsync(existing), user.Password));

            return existing;
        }

        public async Task DeleteUser(string id)
        {
            Check(await userManager.DeleteAsync(await userManager.FindByIdAsync(id) ?? throw new Exception("User not found")));
        }

        public async Task ChangePassword(string oldPassword, string newPassword)
        {
            // Uses the principal stored by InitializeAsync; without it the name is empty, and the
            // failed lookup throws User not found.
            var user = await userManager.FindByNameAsync(Principal?.Identity?.Name ?? "") ?? throw new Exception("User not found");

            Check(await userManager.ChangePasswordAsync(user, oldPassword, newPassword));
        }

        private async Task<List<ApplicationRole>> TrackedRoles(IEnumerable<ApplicationRole> roles)
        {
            // A null list yields no ids, and ids with no stored role are dropped.
            var ids = roles?.Select(r => r.Id).ToList() ?? new List<string>();

            return await roleManager.Roles.Where(r => ids.Contains(r.Id)).ToListAsync();
        }

        private static void Check(IdentityResult result)
        {
            if (!result.Succeeded)
            {
                // Identity's error descriptions are joined with spaces, e.g. a duplicate role
                // gives "Role name 'operator' is already taken.".
                throw new Exception(string.Join(" ", result.Errors.Select(e => e.Description)));
            }
        }
    }
}
