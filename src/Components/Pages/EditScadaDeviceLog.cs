/*
 * Reuses AddScadaDeviceLog's form to edit one stored reading: it is fetched by LogId on
 * initialization and, on submit, written back under that id before the dialog closes with it as
 * the result.
 */
using Microsoft.AspNetCore.Components;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Dialog that edits the logged reading with the given LogId in AddScadaDeviceLog's form.
    /// </summary>
    public class EditScadaDeviceLog : AddScadaDeviceLog
    {
        [Parameter]
        public long LogId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            scadaDeviceLog = await SCADAService.GetScadaDeviceLogByLogId(LogId);
        }

        protected override async Task FormSubmit()
        {
            try
            {
                await SCADAService.UpdateScadaDeviceLog(LogId, scadaDeviceLog);
                // Reached only if the update did not throw; otherwise the dialog stays open with
                // errorVisible set.
                DialogService.Close(scadaDeviceLog);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }
    }
}
