/*
 * Creates a logged reading from a dialog form and returns the saved record to the opener.
 * OnInitializedAsync stamps LoggedAt with the current local time, and FormSubmit stores the log
 * through SCADAService. FormSubmit is virtual so a derived form can change how the record is
 * saved.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Dialog that adds a logged reading; EditScadaDeviceLog reuses its form.
    /// </summary>
    public partial class AddScadaDeviceLog
    {
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected SCADAService SCADAService { get; set; }

        protected bool errorVisible;
        protected ScadaDeviceLog scadaDeviceLog;

        protected override async Task OnInitializedAsync()
        {
            scadaDeviceLog = new ScadaDeviceLog { LoggedAt = DateTime.Now };
        }

        protected virtual async Task FormSubmit()
        {
            try
            {
                await SCADAService.CreateScadaDeviceLog(scadaDeviceLog);
                // The dialog closes only after the create succeeds. On an exception, errorVisible
                // is set instead and the input stays on screen.
                DialogService.Close(scadaDeviceLog);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
    }
}
