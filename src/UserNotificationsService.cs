/*
 * Stores and lists the staff contacts of the Notifications page through one scoped
 * UserNotificationsContext. Listing returns a deferred query narrowed by SCADAService.ApplyQuery,
 * and the writes call SaveChanges immediately. Create and delete restore the entity's state when
 * the save fails. Both exports hand the browser a URL with the grid's query and a file name
 * instead of building a file here.
 */
using Radzen;
using System.Linq;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Data;
using SCADAWEB.Models.UserNotifications;

namespace SCADAWEB
{
    /// <summary>
    /// Data access for the Notifications page: create, read, update, delete and export of the
    /// staff contacts, in the patterns of SCADAService.
    /// </summary>
    public class UserNotificationsService
    {
        private readonly UserNotificationsContext context;
        private readonly NavigationManager navigationManager;

        public UserNotificationsService(UserNotificationsContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        public async Task ExportUserNotificationsToExcel(Query query = null, string fileName = null)
        {
            // Forced navigation so the server builds the Excel file from the URL; fileName is
            // URL-encoded and falls back to Export when null or empty.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/usernotifications/usernotifications/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/usernotifications/usernotifications/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportUserNotificationsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/usernotifications/usernotifications/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/usernotifications/usernotifications/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<UserNotification>> GetUserNotifications(Query query = null)
        {
            var items = context.UserNotifications.AsQueryable();

            SCADAService.ApplyQuery(ref items, query);

            // Task.FromResult wraps the query for the async signature; the query itself is not run
            // here.
            return await Task.FromResult(items);
        }

        public async Task<UserNotification> GetUserNotificationById(int id)
        {
            // Returns null when no row has the id; AsNoTracking keeps the returned object out of
            // the context.
            return await context.UserNotifications.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id);
        }

        public async Task<UserNotification> CreateUserNotification(UserNotification usernotification)
        {
            // A row with the same Id makes creation throw before anything is added.
            if (context.UserNotifications.Any(i => i.Id == usernotification.Id))
            {
                throw new Exception("Item already available");
            }

            try
            {
                context.UserNotifications.Add(usernotification);
                context.SaveChanges();
            }
            catch
            {
                // Without detaching, the entity would stay in the Added state and the next
                // SaveChanges in this scope would retry it.
                context.Entry(usernotification).State = EntityState.Detached;
                throw;
            }

            return usernotification;
        }

        public async Task<UserNotification> UpdateUserNotification(int id, UserNotification usernotification)
        {
            var itemToUpdate = context.UserNotifications.FirstOrDefault(i => i.Id == usernotification.Id);

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            // Values are copied onto the tracked row found by the incoming entity's Id, so EF
            // writes only what changed.
            context.Entry(itemToUpdate).CurrentValues.SetValues(usernotification);
            context.SaveChanges();

            return usernotification;
        }

        public async Task<UserNotification> DeleteUserNotification(int id)
        {
            var itemToDelete = context.UserNotifications.FirstOrDefault(i => i.Id == id);

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            context.UserNotifications.Remove(itemToDelete);

            try
            {
                context.SaveChanges();
            }
            catch
            {
                // Restoring Unchanged withdraws the removal, so a later SaveChanges does not
                // delete the row after all.
                context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
    }
}
