/*
 * Lets a signed-in user edit one stored user notification record inside a Radzen dialog. On
 * initialization the component fetches the record for the Id parameter and the list of locations.
 * It also splits the record's comma-separated Department text into the items chosen in a
 * multi-select. Most form fields in the hand-built render tree bind directly to the loaded record,
 * but the Location picker binds to a separate collection. Saving joins that collection back into
 * Department, sends the record to the service and closes the dialog with it; cancelling closes the
 * dialog with null.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Models;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using SCADAWEB.Models.UserNotifications;
namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Requires an authenticated user and renders inside the main layout. Both Save and Cancel end
    /// by closing a dialog through DialogService, so the page works as dialog content.
    /// </summary>
    [Authorize]
    [Route("/edit-user-notification")]
    [Layout(typeof(SCADAWEB.Components.Layout.MainLayout))]
    public class EditUserNotification : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Loads the record during initialization and persists edits on submit.
        /// </summary>
        [Inject]
        public UserNotificationsService UserNotificationsService { get; set; }
        /// <summary>
        /// Supplies the location names offered in the Location picker.
        /// </summary>
        [Inject]
        public SCADAService SCADAService { get; set; }

        /// <summary>
        /// Key of the record to edit. It is used to fetch the record and is passed again as the key
        /// to UpdateUserNotification on save.
        /// </summary>
        [Parameter]
        public int Id { get; set; }
        /// <summary>
        /// Options for the Location multi-select. The list is empty until OnInitializedAsync
        /// finishes loading it.
        /// </summary>
        private List<string> locations = new();
        /// <summary>
        /// Locations picked in the form. While editing, only this collection changes; Department on
        /// the record is rewritten from it in FormSubmit, so Department stays at its loaded value
        /// until then.
        /// </summary>
        private IEnumerable<string> selectedLocations = new List<string>();

        private List<string> dept = new List<string>()
        {
        "Civil",
        "Mechanical",
        "Electrical",
        "Instrumentation",
        "HVAC",
        "Lab Furniture",
        "Utility",
        "Safety",
        "Others"
        };

        /// <summary>
        /// Fixed choices offered by the User Role dropdown.
        /// </summary>
        private List<string> roles = new List<string>()
        {
        "Manager",
        "Engineer",
        "User"
        };
        /// <summary>
        /// Blazor renders once as soon as this method yields at its first await, so the first
        /// render sees userNotification as null. The form's Visible check keeps the form hidden
        /// until loading completes and the component re-renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // If the service yields null for this Id, the null-conditional check below skips the
            // split and the form stays hidden.
            userNotification = await UserNotificationsService.GetUserNotificationById(Id);
            locations = await SCADAService.GetLocationsAsync();
            // Example: a Department of "North,South" becomes the two selections "North" and
            // "South". Split does no trimming, so "North, South" would yield " South" with a
            // leading space. A null or empty Department leaves the empty initial selection.
            if (!string.IsNullOrEmpty(userNotification?.Department))
            {
                selectedLocations = userNotification.Department.Split(',');
            }
        }
        /// <summary>
        /// Controls the danger alert. It is set only when saving throws and is not cleared anywhere
        /// in this component.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Record being edited, null until loaded. Field bindings write straight into this instance
        /// as the user types, before Save is pressed.
        /// </summary>
        protected UserNotification userNotification;

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Invoked through the template form's Submit callback when the Save submit button is
        /// pressed.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // This must run before the update call, because the Location picker edits
                // selectedLocations rather than the record. Example: selecting "North" and "South"
                // stores "North,South"; an empty selection stores an empty string.
                userNotification.Department = string.Join(",", selectedLocations);
                // Any exception from the update is caught below, and the dialog then stays open.
                await UserNotificationsService.UpdateUserNotification(Id, userNotification);
                // Hands the edited record back as the dialog's result to the code that opened it.
                DialogService.Close(userNotification);
            }
            catch (Exception)
            {
                // The alert appears on the next render. The user's edits remain in the form, so
                // Save can be pressed again.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes without saving. Edits already written into userNotification by the field bindings
        /// are not reverted here.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the dialog's opener tell a cancellation apart from a saved
            // record.
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds the UI by hand instead of from Razor markup. Each sequence number is fixed to its
        /// source position so the diff can match frames across renders. When adding fields, keep
        /// the numbers unique and increasing; gaps are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title through PageTitle.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "Edit UserNotification");
            }));
            builder.CloseComponent();

            // A column that spans the full width on medium screens and up, holding the error alert
            // and the form.
            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenAlert>(7);
                columnBuilder.AddComponentParameter(8, "Shade", Shade.Lighter);
                columnBuilder.AddComponentParameter(9, "Variant", Variant.Flat);
                columnBuilder.AddComponentParameter(10, "Size", AlertSize.Small);
                columnBuilder.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // Bound to errorVisible. Callbacks created with this as receiver make Blazor
                // re-render the component after they run, so the alert shows after a failed save.
                columnBuilder.AddComponentParameter(12, "Visible", errorVisible);
                columnBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(alertBuilder =>
                {
                    alertBuilder.AddContent(14, "Cannot save UserNotification");
                }));
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<RadzenTemplateForm<UserNotification>>(16);
                // The form receives the record as Data. It is hidden while the record is still
                // null, which covers the render before loading finishes.
                columnBuilder.AddComponentParameter(17, "Data", userNotification);
                columnBuilder.AddComponentParameter(18, "Visible", userNotification != null);
                // The UserNotification argument passed by Submit is ignored; FormSubmit reads the
                // field directly.
                columnBuilder.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<UserNotification>(this, FormSubmit));
                // The child content receives the form's EditContext, which this markup does not
                // use.
                columnBuilder.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<RadzenStack>(21);
                    formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<RadzenFormField>(23);
                        stackBuilder.AddComponentParameter(24, "Text", "Emp Id");
                        stackBuilder.AddComponentParameter(25, "Variant", Variant.Outlined);
                        stackBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenTextBox>(27);
                            fieldBuilder.AddComponentParameter(28, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(29, "Name", "EmpId");
                            fieldBuilder.AddComponentParameter(30, "MaxLength", 200L);
                            // Value, ValueChanged and ValueExpression together are what
                            // @bind-Value produces. The callback writes typed text into the
                            // record, and the expression identifies the bound property for
                            // validation. The same trio repeats for every field below.
                            fieldBuilder.AddComponentParameter(31, "Value", userNotification.EmpId);
                            fieldBuilder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userNotification.EmpId = value));
                            fieldBuilder.AddComponentParameter(33, "ValueExpression", (Expression<Func<string>>)(() => userNotification.EmpId));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenFormField>(35);
                        stackBuilder.AddComponentParameter(36, "Text", "Emp Name");
                        stackBuilder.AddComponentParameter(37, "Variant", Variant.Outlined);
                        stackBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenTextBox>(39);
                            fieldBuilder.AddComponentParameter(40, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(41, "Name", "EmpName");
                            fieldBuilder.AddComponentParameter(42, "MaxLength", 200L);
                            fieldBuilder.AddComponentParameter(43, "Value", userNotification.EmpName);
                            fieldBuilder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userNotification.EmpName = value));
                            fieldBuilder.AddComponentParameter(45, "ValueExpression", (Expression<Func<string>>)(() => userNotification.EmpName));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenFormField>(47);
                        stackBuilder.AddComponentParameter(48, "Text", "Mobile Phone");
                        stackBuilder.AddComponentParameter(49, "Variant", Variant.Outlined);
                        stackBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenTextBox>(51);
                            fieldBuilder.AddComponentParameter(52, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(53, "Name", "MobilePhone");
                            fieldBuilder.AddComponentParameter(54, "MaxLength", 200L);
                            fieldBuilder.AddComponentParameter(55, "Value", userNotification.MobilePhone);
                            fieldBuilder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userNotification.MobilePhone = value));
                            fieldBuilder.AddComponentParameter(57, "ValueExpression", (Expression<Func<string>>)(() => userNotification.MobilePhone));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenFormField>(59);
                        stackBuilder.AddComponentParameter(60, "Text", "Email");
                        stackBuilder.AddComponentParameter(61, "Variant", Variant.Outlined);
                        stackBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenTextBox>(63);
                            fieldBuilder.AddComponentParameter(64, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(65, "Name", "Email");
                            fieldBuilder.AddComponentParameter(66, "MaxLength", 200L);
                            fieldBuilder.AddComponentParameter(67, "Value", userNotification.Email);
                            fieldBuilder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userNotification.Email = value));
                            fieldBuilder.AddComponentParameter(69, "ValueExpression", (Expression<Func<string>>)(() => userNotification.Email));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenFormField>(71);
                        stackBuilder.AddComponentParameter(72, "Text", "User Role");
                        stackBuilder.AddComponentParameter(73, "Variant", Variant.Outlined);
                        stackBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            // A single-choice dropdown over roles; choosing an entry writes it
                            // into UserRole.
                            fieldBuilder.OpenComponent<RadzenDropDown<string>>(75);
                            fieldBuilder.AddComponentParameter(76, "Data", roles);
                            fieldBuilder.AddComponentParameter(77, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(78, "Name", "UserRole");
                            fieldBuilder.AddAttribute(79, "MaxLength", "200");
                            fieldBuilder.AddComponentParameter(80, "Value", userNotification.UserRole);
                            fieldBuilder.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userNotification.UserRole = value));
                            fieldBuilder.AddComponentParameter(82, "ValueExpression", (Expression<Func<string>>)(() => userNotification.UserRole));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenFormField>(84);
                        stackBuilder.AddComponentParameter(85, "Text", "Location");
                        stackBuilder.AddComponentParameter(86, "Variant", Variant.Outlined);
                        stackBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            // A multi-select shown as chips. Its value type is
                            // IEnumerable<string>, so it binds to selectedLocations rather than to
                            // the string Department property. The conversion between the two
                            // happens in OnInitializedAsync and FormSubmit, while the Name still
                            // labels the field Department.
                            fieldBuilder.OpenComponent<RadzenDropDown<IEnumerable<string>>>(88);
                            fieldBuilder.AddComponentParameter(89, "Data", locations);
                            fieldBuilder.AddComponentParameter(90, "Multiple", true);
                            fieldBuilder.AddComponentParameter(91, "Chips", true);
                            fieldBuilder.AddComponentParameter(92, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(93, "Name", "Department");
                            fieldBuilder.AddAttribute(94, "MaxLength", "200");
                            fieldBuilder.AddComponentParameter(95, "Value", selectedLocations);
                            fieldBuilder.AddComponentParameter(96, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, value => selectedLocations = value));
                            fieldBuilder.AddComponentParameter(97, "ValueExpression", (Expression<Func<IEnumerable<string>>>)(() => selectedLocations));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenFormField>(99);
                        stackBuilder.AddComponentParameter(100, "Text", "Created At");
                        stackBuilder.AddComponentParameter(101, "Variant", Variant.Outlined);
                        // A hidden field. CreatedAt stays bound, so its loaded value travels
                        // unchanged with the record to the update.
                        stackBuilder.AddComponentParameter(102, "Visible", false);
                        stackBuilder.AddAttribute(103, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenDatePicker<DateTime>>(104);
                            fieldBuilder.AddComponentParameter(105, "DateFormat", "dd/MM/yyyy");
                            fieldBuilder.AddComponentParameter(106, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(107, "Name", "CreatedAt");
                            fieldBuilder.AddComponentParameter(108, "Value", userNotification.CreatedAt);
                            fieldBuilder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => userNotification.CreatedAt = value));
                            fieldBuilder.AddComponentParameter(110, "ValueExpression", (Expression<Func<DateTime>>)(() => userNotification.CreatedAt));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();

                    // A right-aligned row of buttons placed below the fields.
                    formBuilder.OpenComponent<RadzenStack>(112);
                    formBuilder.AddComponentParameter(113, "Style", "margin-top:1rem;");
                    formBuilder.AddComponentParameter(114, "Orientation", Orientation.Horizontal);
                    formBuilder.AddComponentParameter(115, "AlignItems", AlignItems.Center);
                    formBuilder.AddComponentParameter(116, "JustifyContent", JustifyContent.End);
                    formBuilder.AddComponentParameter(117, "Gap", "0.5rem");
                    formBuilder.AddAttribute(118, "ChildContent", (RenderFragment)(buttonsBuilder =>
                    {
                        buttonsBuilder.OpenComponent<RadzenButton>(119);
                        buttonsBuilder.AddComponentParameter(120, "ButtonStyle", ButtonStyle.Primary);
                        // The Submit button type triggers the template form's submit and therefore
                        // FormSubmit; Save has no Click handler of its own.
                        buttonsBuilder.AddComponentParameter(121, "ButtonType", ButtonType.Submit);
                        buttonsBuilder.AddComponentParameter(122, "Icon", "save");
                        buttonsBuilder.AddComponentParameter(123, "Text", "Save");
                        buttonsBuilder.AddComponentParameter(124, "Variant", Variant.Flat);
                        buttonsBuilder.CloseComponent();

                        buttonsBuilder.OpenComponent<RadzenButton>(126);
                        buttonsBuilder.AddComponentParameter(127, "ButtonStyle", ButtonStyle.Light);
                        buttonsBuilder.AddComponentParameter(128, "Text", "Cancel");
                        buttonsBuilder.AddComponentParameter(129, "Variant", Variant.Flat);
                        // Cancel is a plain button. Its Click runs CancelButtonClick without
                        // submitting the form.
                        buttonsBuilder.AddComponentParameter(130, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttonsBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
