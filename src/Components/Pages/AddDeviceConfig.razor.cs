/*
 * Creates a device config from a dialog form and hands the saved record back to whoever opened the
 * dialog. OnInitializedAsync builds the empty model with CreatedAt already set, and FormSubmit
 * sends it to SCADAService. FormSubmit is virtual so a derived form can save in its own way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Dialog that adds a device config; EditDeviceConfig reuses its form.
    /// </summary>
    public partial class AddDeviceConfig
    {
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected SCADAService SCADAService { get; set; }

        protected bool errorVisible;
        protected DeviceConfig deviceConfig;

        protected override async Task OnInitializedAsync()
        {
            deviceConfig = new DeviceConfig { CreatedAt = DateTime.Now };
        }

        protected virtual async Task FormSubmit()
        {
            try
            {
                // The dialog closes only after the create has finished. If the create throws,
                // errorVisible is set and the dialog stays open with its input intact.
                await SCADAService.CreateDeviceConfig(deviceConfig);
                DialogService.Close(deviceConfig);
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
