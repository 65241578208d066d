/*
 * Changes the signed-in user's password from the old password and the new one entered in the form.
 * The outcome is shown through two flags that are always set as a pair, so only one message is
 * visible at a time.
 */
using Microsoft.AspNetCore.Components;
using SCADAWEB.Models;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// The signed-in user changes their own password.
    /// </summary>
    public partial class Profile
    {
        [Inject] protected SecurityService Security { get; set; }

        protected ApplicationUser user = new();
        protected string oldPassword;
        protected string error;
        protected bool errorVisible;
        protected bool successVisible;

        protected async Task FormSubmit()
        {
            try
            {
                // The new password is read from user.Password, the field the form binds. The old
                // one is read from oldPassword.
                await Security.ChangePassword(oldPassword, user.Password);
                errorVisible = false;
                successVisible = true;
            }
            catch (Exception ex)
            {
                successVisible = false;
                errorVisible = true;
                // The exception message is shown to the user as it is.
                error = ex.Message;
            }
        }
    }
}
