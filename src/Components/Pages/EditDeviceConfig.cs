/*
 * Reuses AddDeviceConfig's form to edit one stored device config: it is fetched by ConfigId on
 * initialization and, on submit, written back under that id before the dialog closes with it as
 * the result.
 */
using Microsoft.AspNetCore.Components;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Dialog that edits the device config with the given ConfigId in AddDeviceConfig's form.
    /// </summary>
    public class EditDeviceConfig : AddDeviceConfig
    {
        [Parameter]
        public int ConfigId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            deviceConfig = await SCADAService.GetDeviceConfigByConfigId(ConfigId);
        }

        protected override async Task FormSubmit()
        {
            try
            {
                await SCADAService.UpdateDeviceConfig(ConfigId, deviceConfig);
                // Reached only if the update did not throw; otherwise the dialog stays open with
                // errorVisible set.
                DialogService.Close(deviceConfig);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }
    }
}
