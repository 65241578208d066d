/*
 * Lists the application users and opens dialogs to add or edit them. After any dialog or delete,
 * the list is fetched again from SecurityService, so the grid shows stored data rather than local
 * edits. A delete first asks for confirmation, and a failure is reported as a notification with
 * the exception message.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using SCADAWEB.Models;

namespace SCADAWEB.Components.Pages
{
    public partial class ApplicationUsers
    {
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] protected SecurityService Security { get; set; }

        protected IEnumerable<ApplicationUser> users;

        protected override async Task OnInitializedAsync()
        {
            users = await Security.GetUsers();
        }

        protected async Task AddButtonClick()
        {
            await DialogService.OpenAsync<AddApplicationUser>("Add Application User");
            users = await Security.GetUsers();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<ApplicationUser> args)
        {
            // The row's Id is passed as the dialog's Id parameter, which selects the user to edit.
            await DialogService.OpenAsync<EditApplicationUser>("Edit Application User", new Dictionary<string, object> { { "Id", args.Data.Id } });
            users = await Security.GetUsers();
        }

        protected async Task GridDeleteButtonClick(ApplicationUser user)
        {
            try
            {
                // Only an explicit yes deletes. A dismissed confirmation returns null and skips
                // the delete.
                if (await DialogService.Confirm("Are you sure you want to delete this user?") == true)
                {
                    await Security.DeleteUser(user.Id);
                    users = await Security.GetUsers();
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Error", $"Unable to delete user: {ex.Message}");
            }
        }
    }
}
