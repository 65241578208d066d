/*
 * Edits one device alarm log record inside a Radzen dialog. OnInitializedAsync loads the record
 * for LogId from SCADAService into deviceAlarmLog, and BuildRenderTree binds each form field
 * directly to that same object, so edits change it in place. A valid submit runs FormSubmit, which
 * sends the edited object back through SCADAService and closes the dialog with it, or shows an
 * error alert if the update throws. Cancel closes the dialog with null, so whoever opened the
 * dialog can tell a save from a cancel by the result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Dynamic;
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB;
using SCADAWEB.Components.Layout;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Only authenticated users can render this page; the route also makes it reachable by direct
    /// navigation, not only as dialog content.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/edit-device-alarm-log")]
    public class EditDeviceAlarmLog : ComponentBase
    {

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        /// <summary>
        /// Supplies both the record lookup used on load and the update used on submit.
        /// </summary>
        [Inject]
        public SCADAService SCADAService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }
        /// <summary>
        /// Key of the record to edit; the route template has no segment for it, so it holds
        /// whatever the caller passes as a component parameter and otherwise stays at its default
        /// of 0.
        /// </summary>
        [Parameter]
        public long LogId { get; set; }
        /// <summary>
        /// Runs once per component instance; the first render can happen before the await
        /// completes, so deviceAlarmLog may still be null then, which the form's Visible check
        /// handles.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // If the lookup yields null, the form stays hidden and only the page title and the
            // hidden alert render.
            deviceAlarmLog = await SCADAService.GetDeviceAlarmLogByLogId(LogId);
        }
        /// <summary>
        /// Starts false and is only ever set to true; a successful save closes the dialog instead
        /// of clearing it.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Single shared model: the form's field callbacks write into it and FormSubmit sends it
        /// as-is, so there is no separate copy of the edits.
        /// </summary>
        protected SCADAWEB.Models.SCADA.DeviceAlarmLog deviceAlarmLog;

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Wired as the form's Submit callback, which Radzen raises only after the required
        /// validators pass; because it is an EventCallback on this component, Blazor re-renders
        /// once it finishes, which is what makes a newly set errorVisible appear.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // The update is keyed by the LogId parameter, not by any key read from the edited
                // object.
                await SCADAService.UpdateDeviceAlarmLog(LogId, deviceAlarmLog);
                // Reached only when the update did not throw, so the dialog closes only after a
                // successful save and returns the edited record.
                DialogService.Close(deviceAlarmLog);
            }
            catch (System.Exception)
            {
                // Every exception type is caught and the dialog stays open with the danger alert
                // shown; the exception detail itself is not kept or displayed.
                errorVisible = true;
            }
        }

        /// <summary>
        /// The Cancel button is not a submit button, so this runs without validation and discards
        /// nothing explicitly: in-place edits already made to deviceAlarmLog remain on that object.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Hand-written render tree: each sequence number is a fixed literal that Blazor's diff
        /// uses to match frames across renders, so numbers must stay constant and unique, and a new
        /// field needs its own numbers rather than reused ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sets the browser tab title through the PageTitle component.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit DeviceAlarmLog")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n    ");

            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(7);
                column.AddComponentParameter(8, "Shade", Shade.Lighter);
                column.AddComponentParameter(9, "Variant", Variant.Flat);
                column.AddComponentParameter(10, "Size", AlertSize.Small);
                column.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // Visibility is read from errorVisible on every render, so the alert appears on
                // the render that follows a failed FormSubmit.
                column.AddComponentParameter(12, "Visible", errorVisible);
                column.AddAttribute(13, "ChildContent", (RenderFragment)(alert => alert.AddContent(14, "Cannot save DeviceAlarmLog")));
                column.CloseComponent();
                column.AddMarkupContent(15, "\r\n        ");

                // The template form builds its EditContext from Data and runs the required
                // validators against it before raising Submit.
                column.OpenComponent<RadzenTemplateForm<DeviceAlarmLog>>(16);
                column.AddComponentParameter(17, "Data", deviceAlarmLog);
                // While the record is null the form renders nothing, so the child content below,
                // which dereferences deviceAlarmLog for every field, is never evaluated.
                column.AddComponentParameter(18, "Visible", deviceAlarmLog != null);
                // FormSubmit takes no argument; this factory overload accepts a parameterless
                // handler and ignores the DeviceAlarmLog the form passes.
                column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<DeviceAlarmLog>(this, FormSubmit));
                // The EditContext argument is not used; each field binds to deviceAlarmLog
                // directly.
                column.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(21);
                    form.AddAttribute(22, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<RadzenFormField>(23);
                        fields.AddComponentParameter(24, "Text", "Device Name");
                        fields.AddComponentParameter(25, "Variant", Variant.Text);
                        fields.AddAttribute(26, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(27);
                            field.AddComponentParameter(28, "Style", "display: block; width: 100%");
                            // This Name must equal the validator's Component value below, or the
                            // required validator cannot find the input to check.
                            field.AddComponentParameter(29, "Name", "DeviceName");
                            field.AddComponentParameter(30, "Value", deviceAlarmLog.DeviceName);
                            // Hand-written equivalent of two-way binding: each change from the
                            // text box is written straight into the shared model.
                            field.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => deviceAlarmLog.DeviceName = value));
                            // Lets the EditContext identify which model field this input edits so
                            // validation state attaches to it.
                            field.AddComponentParameter(32, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => deviceAlarmLog.DeviceName));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(33, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(34);
                            // Matches the Name given to the text box above; the same pairing holds
                            // for Location, Value and AlarmType.
                            helper.AddComponentParameter(35, "Component", "DeviceName");
                            helper.AddComponentParameter(36, "Text", "DeviceName is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();
                        fields.AddMarkupContent(37, "\r\n            ");

                        fields.OpenComponent<RadzenFormField>(38);
                        fields.AddComponentParameter(39, "Text", "Location");
                        fields.AddComponentParameter(40, "Variant", Variant.Text);
                        fields.AddAttribute(41, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(42);
                            field.AddComponentParameter(43, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(44, "Name", "Location");
                            // Same binding pattern as Device Name, targeting the Location
                            // property.
                            field.AddComponentParameter(45, "Value", deviceAlarmLog.Location);
                            field.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => deviceAlarmLog.Location = value));
                            field.AddComponentParameter(47, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => deviceAlarmLog.Location));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(48, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(49);
                            helper.AddComponentParameter(50, "Component", "Location");
                            helper.AddComponentParameter(51, "Text", "Location is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();
                        fields.AddMarkupContent(52, "\r\n            ");

                        fields.OpenComponent<RadzenFormField>(53);
                        fields.AddComponentParameter(54, "Text", "Value");
                        fields.AddComponentParameter(55, "Variant", Variant.Text);
                        fields.AddAttribute(56, "ChildContent", (RenderFragment)(field =>
                        {
                            // The nullable decimal type lets an empty box become null, which the
                            // required validator then rejects, for example clearing the box blocks
                            // the save.
                            field.OpenComponent<RadzenNumeric<decimal?>>(57);
                            field.AddComponentParameter(58, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(59, "Name", "Value");
                            field.AddComponentParameter(60, "Value", deviceAlarmLog.Value);
                            field.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => deviceAlarmLog.Value = value));
                            field.AddComponentParameter(62, "ValueExpression", (System.Linq.Expressions.Expression<Func<decimal?>>)(() => deviceAlarmLog.Value));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(63, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(64);
                            helper.AddComponentParameter(65, "Component", "Value");
                            helper.AddComponentParameter(66, "Text", "Value is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();
                        fields.AddMarkupContent(67, "\r\n            ");

                        fields.OpenComponent<RadzenFormField>(68);
                        fields.AddComponentParameter(69, "Text", "Alarm Type");
                        fields.AddComponentParameter(70, "Variant", Variant.Text);
                        fields.AddAttribute(71, "ChildContent", (RenderFragment)(field =>
                        {
                            // Alarm Type follows the same text box and required validator pattern
                            // as the fields above.
                            field.OpenComponent<RadzenTextBox>(72);
                            field.AddComponentParameter(73, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(74, "Name", "AlarmType");
                            field.AddComponentParameter(75, "Value", deviceAlarmLog.AlarmType);
                            field.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => deviceAlarmLog.AlarmType = value));
                            field.AddComponentParameter(77, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => deviceAlarmLog.AlarmType));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(78, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(79);
                            helper.AddComponentParameter(80, "Component", "AlarmType");
                            helper.AddComponentParameter(81, "Text", "AlarmType is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();
                        fields.AddMarkupContent(82, "\r\n            ");

                        fields.OpenComponent<RadzenFormField>(83);
                        fields.AddComponentParameter(84, "Text", "Logged At");
                        fields.AddComponentParameter(85, "Variant", Variant.Text);
                        fields.AddAttribute(86, "ChildContent", (RenderFragment)(field =>
                        {
                            // No validator is attached to this field; a non-nullable DateTime
                            // always carries a value, so there is no empty state to reject.
                            field.OpenComponent<RadzenDatePicker<DateTime>>(87);
                            // Shows the date day-first, for example the fifth of March as 05/03
                            // followed by the year.
                            field.AddComponentParameter(88, "DateFormat", "dd/MM/yyyy");
                            field.AddComponentParameter(89, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(90, "Name", "LoggedAt");
                            // The picker's generic type must stay DateTime to match the
                            // ValueChanged and ValueExpression types below.
                            field.AddComponentParameter(91, "Value", deviceAlarmLog.LoggedAt);
                            field.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => deviceAlarmLog.LoggedAt = value));
                            field.AddComponentParameter(93, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime>>)(() => deviceAlarmLog.LoggedAt));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(94, "\r\n          ");

                    // Button row, placed inside the form so that the submit-type button triggers
                    // this form's validation and Submit.
                    form.OpenComponent<RadzenStack>(95);
                    form.AddComponentParameter(96, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(97, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(98, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(99, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(100, "Gap", "0.5rem");
                    form.AddAttribute(101, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(102);
                        buttons.AddComponentParameter(103, "ButtonStyle", ButtonStyle.Primary);
                        // Submit type makes a click validate the form and, if valid, raise Submit,
                        // which calls FormSubmit; it has no Click handler of its own.
                        buttons.AddComponentParameter(104, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(105, "Icon", "save");
                        buttons.AddComponentParameter(106, "Text", "Save");
                        buttons.AddComponentParameter(107, "Variant", Variant.Flat);
                        buttons.CloseComponent();
                        buttons.AddMarkupContent(108, "\r\n                    ");

                        buttons.OpenComponent<RadzenButton>(109);
                        buttons.AddComponentParameter(110, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(111, "Text", "Cancel");
                        buttons.AddComponentParameter(112, "Variant", Variant.Flat);
                        // Cancel uses a Click callback instead of submitting, so the validators do
                        // not run and the dialog closes immediately with a null result.
                        buttons.AddComponentParameter(113, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
