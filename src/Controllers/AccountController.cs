/*
 * Signs users in from the Login page's posted form using a non-persistent cookie, sends them back
 * to the login page with an escaped error on failure, and signs them out.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using SCADAWEB.Models;

namespace SCADAWEB.Controllers
{
    /// <summary>
    /// Cookie sign-in for the form that the Login page posts, and sign-out.
    /// </summary>
    [Route("Account/[action]")]
    public class AccountController : Controller
    {
        private readonly SignInManager<ApplicationUser> signInManager;

        public AccountController(SignInManager<ApplicationUser> signInManager)
        {
            this.signInManager = signInManager;
        }

        [HttpPost]
        public async Task<IActionResult> Login(string userName, string password, string redirectUrl)
        {
            // Null inputs become empty strings, so a missing field fails the sign-in instead of
            // throwing. Both false arguments make the cookie last only for the session and keep a
            // failed attempt from counting toward lockout.
            var result = await signInManager.PasswordSignInAsync(userName ?? "", password ?? "", false, false);

            if (!result.Succeeded)
            {
                // The original redirectUrl is carried back to the login page, so a retry still
                // returns the user where they started.
                return Redirect($"~/login?error={Uri.EscapeDataString("Invalid user or password")}&redirectUrl={Uri.EscapeDataString(redirectUrl ?? "")}");
            }

            return Redirect(string.IsNullOrEmpty(redirectUrl) ? "~/" : redirectUrl);
        }

        [HttpGet]
        public async Task<IActionResult> Logout()
        {
            await signInManager.SignOutAsync();

            return Redirect("~/");
        }
    }
}
