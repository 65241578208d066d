/*
 * Lists the application roles and lets the user add or delete them, reloading the whole list from
 * SecurityService after each change.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using SCADAWEB.Models;

namespace SCADAWEB.Components.Pages
{
    public partial class ApplicationRoles
    {
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] protected SecurityService Security { get; set; }

        protected IEnumerable<ApplicationRole> roles;

        protected override async Task OnInitializedAsync()
        {
            roles = await Security.GetRoles();
        }

        protected async Task AddButtonClick()
        {
            // The list is reloaded once the dialog closes, whether the role was added or the
            // dialog was cancelled.
            await DialogService.OpenAsync<AddApplicationRole>("Add Application Role");
            roles = await Security.GetRoles();
        }

        protected async Task GridDeleteButtonClick(ApplicationRole role)
        {
            try
            {
                // Confirm yields a nullable bool, so the comparison with true treats a dismissed
                // dialog as a no.
                if (await DialogService.Confirm("Are you sure you want to delete this role?") == true)
                {
                    await Security.DeleteRole(role.Id);
                    roles = await Security.GetRoles();
                }
            }
            catch (Exception ex)
            {
                // A failed delete leaves the list unchanged and shows the exception message in an
                // error notification.
                NotificationService.Notify(NotificationSeverity.Error, "Error", $"Unable to delete role: {ex.Message}");
            }
        }
    }
}
