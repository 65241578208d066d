/*
 * Edits one port setting record in a dialog form. On initialization it loads the record for Id
 * from SCADASettingsService into portSetting, and the render tree binds every input directly to
 * that object's properties, so each edit changes it in place. Submitting the form runs FormSubmit,
 * which sends the same object back through UpdatePortSetting and closes the dialog with it as the
 * result; a failure instead sets errorVisible, which makes the danger alert render on the next
 * pass. Cancel closes the dialog with null. Only the COM port text box is shown; the baud rate,
 * SMS, call, test number and modified date inputs are built with Visible false.
 */
#pragma warning disable 1591

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// The page requires an authorized user under the default policy, renders inside MainLayout and
    /// is mapped to a fixed path with no route segment for Id.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(SCADAWEB.Components.Layout.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/edit-port-setting")]
    public class EditPortSetting : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Injected services are set by dependency injection before any lifecycle method runs, so
        /// OnInitializedAsync can use them.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.DialogService DialogService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.TooltipService TooltipService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.ContextMenuService ContextMenuService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.NotificationService NotificationService { get; set; }

        /// <summary>
        /// Key of the record being edited. It is read in OnInitializedAsync to load the record and
        /// again in FormSubmit to address the update. The two reads are separate, so the load and
        /// the update each use whatever Id holds at that moment.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public int Id { get; set; }

        /// <summary>
        /// The one data source here: it loads the record by Id and takes the edited object back for
        /// the update.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
        public SCADASettingsService SCADASettingsService { get; set; }

        /// <summary>
        /// Bound to the alert's Visible parameter. It is set to true only in FormSubmit's catch,
        /// after which the alert shows on the next render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Stays null until the load in OnInitializedAsync completes. The form's Visible parameter
        /// is tied to it being non-null, and all input bindings read and write its properties.
        /// </summary>
        protected SCADAWEB.Models.SCADASettings.PortSetting portSetting;

        /// <summary>
        /// Runs once per component instance. When the await yields, the framework renders once with
        /// portSetting still null, so the form is hidden. It renders again after the load returns,
        /// and then the form shows.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            portSetting = await SCADASettingsService.GetPortSettingById(Id);
        }
        [Microsoft.AspNetCore.Components.Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Called through the form's Submit callback, which the form raises after its validators
        /// pass. The object already carries the user's edits from the bound inputs, so it is sent
        /// as is. Any exception is caught, and the dialog then stays open with the alert showing,
        /// so the user can correct the input and save again.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // The update must complete before Close. If it throws, Close is skipped and the
                // caller receives no result.
                await SCADASettingsService.UpdatePortSetting(Id, portSetting);
                // Passing portSetting as the dialog result lets the caller tell a save from a
                // cancel, which passes null.
                DialogService.Close(portSetting);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes with null and never calls the service. Edits already written into portSetting by
        /// the bindings are therefore not sent for update.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds the page by hand. The integer passed to each call is a sequence number, which the
        /// renderer uses to match frames between renders. Numbers must stay fixed literals in
        /// increasing order through the method, and each Open call must be paired with its Close in
        /// nesting order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser document title from its child content.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "Edit PortSetting");
            }));
            builder.CloseComponent();
            // Whitespace text between components; it only adds text nodes and has no effect on
            // layout.
            builder.AddMarkupContent(3, "\r\n\r\n    ");
            // Column that spans all 12 grid columns from the medium breakpoint up. It holds the
            // error alert above the form.
            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                // Danger alert that only appears when errorVisible is true, shown in a small,
                // light, flat style.
                columnBuilder.OpenComponent<RadzenAlert>(7);
                columnBuilder.AddComponentParameter(8, "Shade", Shade.Lighter);
                columnBuilder.AddComponentParameter(9, "Variant", Variant.Flat);
                columnBuilder.AddComponentParameter(10, "Size", AlertSize.Small);
                columnBuilder.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                columnBuilder.AddComponentParameter(12, "Visible", errorVisible);
                columnBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(alertBuilder =>
                {
                    alertBuilder.AddContent(14, "Cannot save PortSetting");
                }));
                columnBuilder.CloseComponent();
                columnBuilder.AddMarkupContent(15, "\r\n        ");
                // Form typed on PortSetting with portSetting as its Data. Its Submit callback is
                // built from FormSubmit, which takes no argument, so the submitted model passed to
                // the callback is ignored.
                columnBuilder.OpenComponent<RadzenTemplateForm<SCADAWEB.Models.SCADASettings.PortSetting>>(16);
                columnBuilder.AddComponentParameter(17, "Data", portSetting);
                columnBuilder.AddComponentParameter(18, "Visible", portSetting != null);
                columnBuilder.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<SCADAWEB.Models.SCADASettings.PortSetting>(this, FormSubmit));
                // The child content receives the form's EditContext as context. It is unused here
                // because each input binds straight to portSetting.
                columnBuilder.AddAttribute(20, "ChildContent", (RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<RadzenStack>(21);
                    formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<RadzenFormField>(23);
                        stackBuilder.AddComponentParameter(24, "Text", "Sim7600 Com Port");
                        stackBuilder.AddComponentParameter(25, "Variant", Variant.Text);
                        stackBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            // Text input for the COM port, limited to 50 characters.
                            fieldBuilder.OpenComponent<RadzenTextBox>(27);
                            fieldBuilder.AddComponentParameter(28, "Style", "display: block; width: 100%");
                            // This Name is the key that the required validator's Component value
                            // refers to. Renaming one without the other breaks validation of this
                            // field.
                            fieldBuilder.AddComponentParameter(29, "Name", "Sim7600ComPort");
                            fieldBuilder.AddComponentParameter(30, "MaxLength", (long?)50);
                            fieldBuilder.AddComponentParameter(31, "Value", portSetting.Sim7600ComPort);
                            // Together with Value, this forms a two-way binding: each change is
                            // written into portSetting before any submit.
                            fieldBuilder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { portSetting.Sim7600ComPort = value; }));
                            // ValueExpression identifies the bound model property to the form's
                            // validation, so messages attach to this field.
                            fieldBuilder.AddComponentParameter(33, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => portSetting.Sim7600ComPort));
                            fieldBuilder.CloseComponent();
                        }));
                        // The Helper slot renders the required validator under the input. An empty
                        // value blocks submit and shows the message, so FormSubmit is not called.
                        stackBuilder.AddAttribute(34, "Helper", (RenderFragment)(helperBuilder =>
                        {
                            helperBuilder.OpenComponent<RadzenRequiredValidator>(35);
                            helperBuilder.AddComponentParameter(36, "Component", "Sim7600ComPort");
                            helperBuilder.AddComponentParameter(37, "Text", "Sim7600ComPort is required");
                            helperBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(38, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenFormField>(39);
                        stackBuilder.AddComponentParameter(40, "Text", "Baud Rate");
                        stackBuilder.AddComponentParameter(41, "Variant", Variant.Text);
                        // With Visible false this field is not rendered. BaudRate then keeps the
                        // loaded value and goes back unchanged in the update.
                        stackBuilder.AddComponentParameter(42, "Visible", false);
                        stackBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            // Numeric input typed on int to match BaudRate; its bindings follow
                            // the same Value, ValueChanged and ValueExpression pattern as the text
                            // box.
                            fieldBuilder.OpenComponent<RadzenNumeric<int>>(44);
                            fieldBuilder.AddComponentParameter(45, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(46, "Name", "BaudRate");
                            fieldBuilder.AddComponentParameter(47, "Value", portSetting.BaudRate);
                            fieldBuilder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { portSetting.BaudRate = value; }));
                            fieldBuilder.AddComponentParameter(49, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<int>>)(() => portSetting.BaudRate));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(50, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenRow>(51);
                        stackBuilder.AddComponentParameter(52, "Style", "margin-bottom: 1rem");
                        // Hidden row, so the SMS checkbox is not rendered and SmsEnabled is sent
                        // back as loaded.
                        stackBuilder.AddComponentParameter(53, "Visible", false);
                        stackBuilder.AddAttribute(54, "ChildContent", (RenderFragment)(rowBuilder =>
                        {
                            rowBuilder.OpenComponent<RadzenColumn>(55);
                            // The label takes 3 of 12 columns and the checkbox 9, putting them
                            // side by side from the medium breakpoint up.
                            rowBuilder.AddComponentParameter(56, "SizeMD", (int?)3);
                            rowBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(labelColumnBuilder =>
                            {
                                labelColumnBuilder.OpenComponent<RadzenLabel>(58);
                                labelColumnBuilder.AddComponentParameter(59, "Text", "Sms Enabled");
                                // The label's Component value matches the checkbox Name, which
                                // ties the label to that input.
                                labelColumnBuilder.AddComponentParameter(60, "Component", "SmsEnabled");
                                labelColumnBuilder.AddComponentParameter(61, "Style", "width: 100%");
                                labelColumnBuilder.CloseComponent();
                            }));
                            rowBuilder.CloseComponent();
                            rowBuilder.AddMarkupContent(62, "\r\n                ");
                            rowBuilder.OpenComponent<RadzenColumn>(63);
                            rowBuilder.AddComponentParameter(64, "SizeMD", (int?)9);
                            rowBuilder.AddAttribute(65, "ChildContent", (RenderFragment)(inputColumnBuilder =>
                            {
                                inputColumnBuilder.OpenComponent<RadzenCheckBox<bool>>(66);
                                inputColumnBuilder.AddComponentParameter(67, "Name", "SmsEnabled");
                                inputColumnBuilder.AddComponentParameter(68, "Value", portSetting.SmsEnabled);
                                inputColumnBuilder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { portSetting.SmsEnabled = value; }));
                                inputColumnBuilder.AddComponentParameter(70, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => portSetting.SmsEnabled));
                                inputColumnBuilder.CloseComponent();
                            }));
                            rowBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(71, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenRow>(72);
                        stackBuilder.AddComponentParameter(73, "Style", "margin-bottom: 1rem");
                        // Hidden row, so the call checkbox is not rendered and CallEnabled is sent
                        // back as loaded.
                        stackBuilder.AddComponentParameter(74, "Visible", false);
                        stackBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(rowBuilder =>
                        {
                            rowBuilder.OpenComponent<RadzenColumn>(76);
                            rowBuilder.AddComponentParameter(77, "SizeMD", (int?)3);
                            rowBuilder.AddAttribute(78, "ChildContent", (RenderFragment)(labelColumnBuilder =>
                            {
                                labelColumnBuilder.OpenComponent<RadzenLabel>(79);
                                labelColumnBuilder.AddComponentParameter(80, "Text", "Call Enabled");
                                labelColumnBuilder.AddComponentParameter(81, "Component", "CallEnabled");
                                labelColumnBuilder.AddComponentParameter(82, "Style", "width: 100%");
                                labelColumnBuilder.CloseComponent();
                            }));
                            rowBuilder.CloseComponent();
                            rowBuilder.AddMarkupContent(83, "\r\n                ");
                            rowBuilder.OpenComponent<RadzenColumn>(84);
                            rowBuilder.AddComponentParameter(85, "SizeMD", (int?)9);
                            rowBuilder.AddAttribute(86, "ChildContent", (RenderFragment)(inputColumnBuilder =>
                            {
                                inputColumnBuilder.OpenComponent<RadzenCheckBox<bool>>(87);
                                inputColumnBuilder.AddComponentParameter(88, "Name", "CallEnabled");
                                inputColumnBuilder.AddComponentParameter(89, "Value", portSetting.CallEnabled);
                                inputColumnBuilder.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { portSetting.CallEnabled = value; }));
                                inputColumnBuilder.AddComponentParameter(91, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => portSetting.CallEnabled));
                                inputColumnBuilder.CloseComponent();
                            }));
                            rowBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(92, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenFormField>(93);
                        stackBuilder.AddComponentParameter(94, "Text", "Test Mobile Number");
                        stackBuilder.AddComponentParameter(95, "Variant", Variant.Text);
                        // Hidden field, so TestMobileNumber is not edited and is sent back as
                        // loaded.
                        stackBuilder.AddComponentParameter(96, "Visible", false);
                        stackBuilder.AddAttribute(97, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenTextBox>(98);
                            fieldBuilder.AddComponentParameter(99, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(100, "Name", "TestMobileNumber");
                            // Limits the number to 20 characters when the field is shown.
                            fieldBuilder.AddComponentParameter(101, "MaxLength", (long?)20);
                            fieldBuilder.AddComponentParameter(102, "Value", portSetting.TestMobileNumber);
                            fieldBuilder.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { portSetting.TestMobileNumber = value; }));
                            fieldBuilder.AddComponentParameter(104, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => portSetting.TestMobileNumber));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(105, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenFormField>(106);
                        stackBuilder.AddComponentParameter(107, "Text", "Modified On");
                        stackBuilder.AddComponentParameter(108, "Variant", Variant.Text);
                        // Hidden field, so ModifiedOn is sent back as loaded. This component never
                        // sets the value itself.
                        stackBuilder.AddComponentParameter(109, "Visible", false);
                        stackBuilder.AddAttribute(110, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            fieldBuilder.OpenComponent<RadzenDatePicker<System.DateTime>>(111);
                            // The picker shows and parses dates as two-digit day, two-digit month
                            // and four-digit year, separated by slashes.
                            fieldBuilder.AddComponentParameter(112, "DateFormat", "dd/MM/yyyy");
                            fieldBuilder.AddComponentParameter(113, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(114, "Name", "ModifiedOn");
                            // The date picker takes its value as object; the typed
                            // ValueChanged below still writes a DateTime back.
                            fieldBuilder.AddComponentParameter(115, "Value", portSetting.ModifiedOn);
                            fieldBuilder.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<System.DateTime>(this, value => { portSetting.ModifiedOn = value; }));
                            fieldBuilder.AddComponentParameter(117, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.DateTime>>)(() => portSetting.ModifiedOn));
                            fieldBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(118, "\r\n          ");
                    // Button bar laid out in a horizontal row, centered vertically and pushed to
                    // the right edge, with a 0.5rem gap.
                    formBuilder.OpenComponent<RadzenStack>(119);
                    formBuilder.AddComponentParameter(120, "Style", "margin-top:1rem;");
                    formBuilder.AddComponentParameter(121, "Orientation", Orientation.Horizontal);
                    formBuilder.AddComponentParameter(122, "AlignItems", AlignItems.Center);
                    formBuilder.AddComponentParameter(123, "JustifyContent", JustifyContent.End);
                    formBuilder.AddComponentParameter(124, "Gap", "0.5rem");
                    formBuilder.AddAttribute(125, "ChildContent", (RenderFragment)(buttonsBuilder =>
                    {
                        buttonsBuilder.OpenComponent<RadzenButton>(126);
                        buttonsBuilder.AddComponentParameter(127, "ButtonStyle", ButtonStyle.Primary);
                        // Submit type makes this button submit the enclosing form. That runs
                        // validation and then FormSubmit, so no Click handler is attached.
                        buttonsBuilder.AddComponentParameter(128, "ButtonType", ButtonType.Submit);
                        buttonsBuilder.AddComponentParameter(129, "Icon", "save");
                        buttonsBuilder.AddComponentParameter(130, "Text", "Save");
                        buttonsBuilder.AddComponentParameter(131, "Variant", Variant.Flat);
                        buttonsBuilder.CloseComponent();
                        buttonsBuilder.AddMarkupContent(132, "\r\n                    ");
                        // Cancel is not a submit button, so it bypasses validation and only calls
                        // CancelButtonClick.
                        buttonsBuilder.OpenComponent<RadzenButton>(133);
                        buttonsBuilder.AddComponentParameter(134, "ButtonStyle", ButtonStyle.Light);
                        buttonsBuilder.AddComponentParameter(135, "Text", "Cancel");
                        buttonsBuilder.AddComponentParameter(136, "Variant", Variant.Flat);
                        buttonsBuilder.AddComponentParameter(137, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelButtonClick));
                        buttonsBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                columnBuilder.CloseComponent();
            }));
            // Closes the outer column, pairing the first OpenComponent on the root builder.
            builder.CloseComponent();
        }
    }
}
