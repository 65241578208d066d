/*
 * Backs the edit-user page, reachable at /edit-application-user/{Id} only for authorized users: it
 * loads the user and all roles through SecurityService on initialization, then saves the edited
 * user with its chosen roles and closes the current dialog.
 */
using Radzen.Blazor;

namespace SCADAWEB.Components.Pages
{
    [Microsoft.AspNetCore.Authorization.Authorize][Microsoft.AspNetCore.Components.Layout(typeof(Components.Layout.MainLayout))][Microsoft.AspNetCore.Components.Route("/edit-application-user/{Id}")]
    public partial class EditApplicationUser
    {
        [Microsoft.AspNetCore.Components.Parameter] public string? Id { get; set; }
        [Microsoft.AspNetCore.Components.Inject] protected SecurityService Security { get; set; }

        protected System.Collections.Generic.IEnumerable<Models.ApplicationRole> roles;
        protected Models.ApplicationUser user;
        protected IEnumerable<string> userRoles;
        protected string error;
        protected bool errorVisible;
        [Microsoft.AspNetCore.Components.Inject] protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }
        [Microsoft.AspNetCore.Components.Inject] protected Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; set; }
        [Microsoft.AspNetCore.Components.Inject] protected Radzen.DialogService DialogService { get; set; }
        [Microsoft.AspNetCore.Components.Inject] protected Radzen.TooltipService TooltipService { get; set; }
        [Microsoft.AspNetCore.Components.Inject] protected Radzen.ContextMenuService ContextMenuService { get; set; }
        [Microsoft.AspNetCore.Components.Inject] protected Radzen.NotificationService NotificationService { get; set; }
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // A missing Id is passed as an empty string; userRoles starts from the user's current
            // role Ids, so the drop-down opens with them selected.
            user = await Security.GetUserById(Id ?? "");
            userRoles = user.Roles.Select(role => role.Id);
            roles = await Security.GetRoles();
        }
        protected async System.Threading.Tasks.Task FormSubmit(Models.ApplicationUser user)
        {
            try
            {
                // Maps the selected Ids back to role objects, e.g. Ids {"a"} over roles a and b
                // gives [a]. The parameter is the form's Data, the same object as the user field.
                user.Roles = roles.Where(role => userRoles.Contains(role.Id)).ToList();
                await Security.UpdateUser(Id ?? "", user);
                DialogService.Close(null);
            }
            catch (System.Exception ex)
            {
                // On failure the dialog stays open and the alert shows the exception message.
                errorVisible = true;
                error = ex.Message;
            }
        }
        protected async System.Threading.Tasks.Task CancelClick()
        {
            DialogService.Close(null);
        }
    }
}
