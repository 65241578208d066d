/*
 * Backs the port-settings grid and dialog with one scoped SCADASettingsContext. Reads return a
 * query the grid can still filter, page and sort, and each write saves at once. A failed save puts
 * the entity back into its prior state so the context stays usable. Exports leave the page for a
 * server URL carrying the grid's query and the file name.
 */
using Radzen;
using System.Linq;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADASettings;

namespace SCADAWEB
{
    /// <summary>
    /// Data access for the Settings page: create, read, update, delete and export of the port
    /// settings, in the patterns of SCADAService.
    /// </summary>
    public class SCADASettingsService
    {
        private readonly SCADASettingsContext context;
        private readonly NavigationManager navigationManager;

        public SCADASettingsService(SCADASettingsContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        public async Task ExportPortSettingsToExcel(Query query = null, string fileName = null)
        {
            // forceLoad true makes the browser fetch the URL as a full request, so the server
            // answers with the file. A null or empty name becomes Export, and the query's ToUrl
            // adds the grid's filter and order to the path.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scadasettings/portsettings/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scadasettings/portsettings/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportPortSettingsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scadasettings/portsettings/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scadasettings/portsettings/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<PortSetting>> GetPortSettings(Query query = null)
        {
            var items = context.PortSettings.AsQueryable();

            // items is passed by ref so ApplyQuery can replace it with the narrowed query; nothing
            // runs against the database until the caller enumerates it.
            SCADAService.ApplyQuery(ref items, query);

            return await Task.FromResult(items);
        }

        public async Task<PortSetting> GetPortSettingById(int id)
        {
            // Untracked, so the dialog edits a copy that is later applied through
            // UpdatePortSetting; null when no row has the id.
            return await context.PortSettings.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id);
        }

        public async Task<PortSetting> CreatePortSetting(PortSetting portsetting)
        {
            if (context.PortSettings.Any(i => i.Id == portsetting.Id))
            {
                throw new Exception("Item already available");
            }

            try
            {
                context.PortSettings.Add(portsetting);
                context.SaveChanges();
            }
            catch
            {
                // Detaching drops the failed insert from the context; otherwise the next
                // SaveChanges on this scoped context would try it again.
                context.Entry(portsetting).State = EntityState.Detached;
                throw;
            }

            return portsetting;
        }

        public async Task<PortSetting> UpdatePortSetting(int id, PortSetting portsetting)
        {
            // The row is looked up by the Id inside the passed entity.
            var itemToUpdate = context.PortSettings.FirstOrDefault(i => i.Id == portsetting.Id);

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            // SetValues copies the incoming property values onto the tracked row, so only columns
            // whose values differ are written.
            context.Entry(itemToUpdate).CurrentValues.SetValues(portsetting);
            context.SaveChanges();

            return portsetting;
        }

        public async Task<PortSetting> DeletePortSetting(int id)
        {
            var itemToDelete = context.PortSettings.FirstOrDefault(i => i.Id == id);

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            context.PortSettings.Remove(itemToDelete);

            try
            {
                context.SaveChanges();
            }
            catch
            {
                // Going back to Unchanged cancels the pending removal and keeps the row in the
                // context as it was.
                context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
    }
}
