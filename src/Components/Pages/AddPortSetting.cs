/*
 * Builds the add-port-setting form in code and saves a new PortSetting through
 * SCADASettingsService. OnInitializedAsync creates the model, and the form's two-way bindings
 * write each edit straight into that object. The form calls FormSubmit only when the required
 * validator passes. FormSubmit stores the object and closes the dialog with it, or shows the
 * danger alert if the store throws. Cancel closes the dialog with null, so the opener can tell
 * that nothing was added.
 */
namespace SCADAWEB.Components.Pages
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.JSInterop;
    using Radzen;
    using Radzen.Blazor;
    using SCADAWEB;
    using SCADAWEB.Components;
    using SCADAWEB.Components.Layout;
    using SCADAWEB.Data;
    using SCADAWEB.Models;
    using SCADAWEB.Models.SCADA;
    using SCADAWEB.Services;

    /// <summary>
    /// The route lets the form be reached as a page under MainLayout, and Authorize limits it to
    /// signed-in users.
    /// </summary>
    [Route("/add-port-setting")]
    [Layout(typeof(MainLayout))]
    [Microsoft.AspNetCore.Authorization.Authorize]
    public class AddPortSetting : ComponentBase
    {
        /// <summary>
        /// FormSubmit sets this when saving fails, and the danger alert reads it on the next
        /// render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// This single instance is the form's Data, the target of every ValueChanged callback, and
        /// the object that FormSubmit sends and returns. An edit in any field therefore reaches the
        /// saved record without a copy step.
        /// </summary>
        protected SCADAWEB.Models.SCADASettings.PortSetting portSetting;

        [Inject] protected IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
        [Inject] protected DialogService DialogService { get; set; } = default!;
        [Inject] protected TooltipService TooltipService { get; set; } = default!;
        [Inject] protected ContextMenuService ContextMenuService { get; set; } = default!;
        [Inject] protected NotificationService NotificationService { get; set; } = default!;
        /// <summary>
        /// SCADASettingsService is the service that stores the new PortSetting. None of the other
        /// injected services is called in this class.
        /// </summary>
        [Inject] public SCADASettingsService SCADASettingsService { get; set; } = default!;
        [Inject] protected SecurityService Security { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            // The model is created without any await before it. OnInitializedAsync therefore
            // completes before the first render, and the bindings that dereference portSetting
            // find a value.
            portSetting = new SCADAWEB.Models.SCADASettings.PortSetting();
        }

        /// <summary>
        /// RadzenTemplateForm calls this only after its validators accept the data. A blank
        /// Sim7600ComPort therefore never reaches the service.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await SCADASettingsService.CreatePortSetting(portSetting);
                // The saved object becomes the dialog's result, so the opener gets the same
                // instance the form edited.
                DialogService.Close(portSetting);
            }
            catch (Exception)
            {
                // Any exception leaves the dialog open with the user's input still in portSetting,
                // so Save can be pressed again.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the opener that the user cancelled and nothing was stored.
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds the markup by hand: the page title, then a full-width column holding the error
        /// alert and the form. The integer passed with each call is a fixed sequence number that
        /// Blazor uses to match frames between renders, so every call site must keep its own
        /// constant, unique value.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The PageTitle component sets the browser tab text for this form.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)((titleBuilder) => {
                titleBuilder.AddContent(2, "Add PortSetting");
            }
            ));
            builder.CloseComponent();
            // These markup calls only add the whitespace found between elements. They change
            // spacing, not behaviour.
            builder.AddMarkupContent(3, "\r\n    ");
            // SizeMD 12 makes the column span the full row on medium and larger screens.
            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", 12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)((columnBuilder) => {
                columnBuilder.OpenComponent<RadzenAlert>(7);
                columnBuilder.AddComponentParameter(8, "Shade", Shade.Lighter);
                columnBuilder.AddComponentParameter(9, "Variant", Variant.Flat);
                columnBuilder.AddComponentParameter(10, "Size", AlertSize.Small);
                columnBuilder.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // The alert is always rendered but hidden until errorVisible becomes true. The
                // re-render that follows FormSubmit is what shows it.
                columnBuilder.AddComponentParameter(12, "Visible", errorVisible);
                columnBuilder.AddAttribute(13, "ChildContent", (RenderFragment)((alertBuilder) => {
                    alertBuilder.AddContent(14, "Cannot save PortSetting");
                }
                ));
                columnBuilder.CloseComponent();
                columnBuilder.AddMarkupContent(15, "\r\n        ");
                columnBuilder.OpenComponent<RadzenTemplateForm<SCADAWEB.Models.SCADASettings.PortSetting>>(16);
                columnBuilder.AddComponentParameter(17, "Data", portSetting);
                // This guard hides the form while portSetting is null, so the field bindings below
                // never read a missing model.
                columnBuilder.AddComponentParameter(18, "Visible", portSetting != null);
                // Creating the callback with this as receiver makes the component re-render after
                // FormSubmit, which is how the alert appears. Submit passes the edited
                // PortSetting, but FormSubmit takes no argument and uses the field directly.
                columnBuilder.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<SCADAWEB.Models.SCADASettings.PortSetting>(this, FormSubmit));
                // The EditContext handed in by the form is not used here. Validation still runs
                // through the Name and Component pairs and the ValueExpression bindings.
                columnBuilder.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)((context) => (formBuilder) => {
                    formBuilder.OpenComponent<RadzenStack>(21);
                    formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)((stackBuilder) => {
                        stackBuilder.OpenComponent<RadzenFormField>(23);
                        stackBuilder.AddComponentParameter(24, "Text", "Sim7600 Com Port");
                        stackBuilder.AddComponentParameter(25, "Variant", Variant.Text);
                        stackBuilder.AddAttribute(26, "ChildContent", (RenderFragment)((fieldBuilder) => {
                            fieldBuilder.OpenComponent<RadzenTextBox>(27);
                            fieldBuilder.AddComponentParameter(28, "Style", "display: block; width: 100%");
                            // The Name must equal the validator's Component value, Sim7600ComPort,
                            // or the required check would not attach to this text box.
                            fieldBuilder.AddComponentParameter(29, "Name", "Sim7600ComPort");
                            // MaxLength caps the input at 50 characters in the browser. It adds no
                            // server-side check.
                            fieldBuilder.AddComponentParameter(30, "MaxLength", (long)50);
                            fieldBuilder.AddComponentParameter(31, "Value", portSetting.Sim7600ComPort);
                            fieldBuilder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => portSetting.Sim7600ComPort = value));
                            // Value, ValueChanged and ValueExpression together form a two-way
                            // binding. ValueExpression tells the edit context which model field to
                            // validate for this input.
                            fieldBuilder.AddComponentParameter(33, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => portSetting.Sim7600ComPort));
                            fieldBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.AddAttribute(34, "Helper", (RenderFragment)((helperBuilder) => {
                            // This is the form's only validator, so every other field may be left
                            // empty or at its default.
                            helperBuilder.OpenComponent<RadzenRequiredValidator>(35);
                            helperBuilder.AddComponentParameter(36, "Component", "Sim7600ComPort");
                            helperBuilder.AddComponentParameter(37, "Text", "Sim7600ComPort is required");
                            helperBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(38, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenFormField>(39);
                        stackBuilder.AddComponentParameter(40, "Text", "Baud Rate");
                        stackBuilder.AddComponentParameter(41, "Variant", Variant.Text);
                        stackBuilder.AddAttribute(42, "ChildContent", (RenderFragment)((fieldBuilder) => {
                            // RadzenNumeric<int> keeps BaudRate a whole number. Nothing here
                            // limits it to particular rates.
                            fieldBuilder.OpenComponent<RadzenNumeric<int>>(43);
                            fieldBuilder.AddComponentParameter(44, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(45, "Name", "BaudRate");
                            fieldBuilder.AddComponentParameter(46, "Value", portSetting.BaudRate);
                            fieldBuilder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<int>(this, value => portSetting.BaudRate = value));
                            fieldBuilder.AddComponentParameter(48, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<int>>)(() => portSetting.BaudRate));
                            fieldBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(49, "\r\n            ");
                        // Each checkbox row places its label in a 3-wide column and the input in a
                        // 9-wide column on medium screens. The margin keeps the rows apart.
                        stackBuilder.OpenComponent<RadzenRow>(50);
                        stackBuilder.AddComponentParameter(51, "Style", "margin-bottom: 1rem");
                        stackBuilder.AddAttribute(52, "ChildContent", (RenderFragment)((rowBuilder) => {
                            rowBuilder.OpenComponent<RadzenColumn>(53);
                            rowBuilder.AddComponentParameter(54, "SizeMD", 3);
                            rowBuilder.AddAttribute(55, "ChildContent", (RenderFragment)((labelColumnBuilder) => {
                                labelColumnBuilder.OpenComponent<RadzenLabel>(56);
                                labelColumnBuilder.AddComponentParameter(57, "Text", "Sms Enabled");
                                // Component points the label at the input named SmsEnabled, so the
                                // label is tied to that checkbox.
                                labelColumnBuilder.AddComponentParameter(58, "Component", "SmsEnabled");
                                labelColumnBuilder.AddComponentParameter(59, "Style", "width: 100%");
                                labelColumnBuilder.CloseComponent();
                            }
                            ));
                            rowBuilder.CloseComponent();
                            rowBuilder.AddMarkupContent(60, "\r\n                ");
                            rowBuilder.OpenComponent<RadzenColumn>(61);
                            rowBuilder.AddComponentParameter(62, "SizeMD", 9);
                            rowBuilder.AddAttribute(63, "ChildContent", (RenderFragment)((inputColumnBuilder) => {
                                // RadzenCheckBox<bool> is two-state, matching the non-nullable
                                // bool it binds to.
                                inputColumnBuilder.OpenComponent<RadzenCheckBox<bool>>(64);
                                inputColumnBuilder.AddComponentParameter(65, "Name", "SmsEnabled");
                                inputColumnBuilder.AddComponentParameter(66, "Value", portSetting.SmsEnabled);
                                inputColumnBuilder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => portSetting.SmsEnabled = value));
                                inputColumnBuilder.AddComponentParameter(68, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => portSetting.SmsEnabled));
                                inputColumnBuilder.CloseComponent();
                            }
                            ));
                            rowBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(69, "\r\n            ");
                        // The Call Enabled row repeats the SMS row's layout, binding CallEnabled
                        // instead.
                        stackBuilder.OpenComponent<RadzenRow>(70);
                        stackBuilder.AddComponentParameter(71, "Style", "margin-bottom: 1rem");
                        stackBuilder.AddAttribute(72, "ChildContent", (RenderFragment)((rowBuilder) => {
                            rowBuilder.OpenComponent<RadzenColumn>(73);
                            rowBuilder.AddComponentParameter(74, "SizeMD", 3);
                            rowBuilder.AddAttribute(75, "ChildContent", (RenderFragment)((labelColumnBuilder) => {
                                labelColumnBuilder.OpenComponent<RadzenLabel>(76);
                                labelColumnBuilder.AddComponentParameter(77, "Text", "Call Enabled");
                                labelColumnBuilder.AddComponentParameter(78, "Component", "CallEnabled");
                                labelColumnBuilder.AddComponentParameter(79, "Style", "width: 100%");
                                labelColumnBuilder.CloseComponent();
                            }
                            ));
                            rowBuilder.CloseComponent();
                            rowBuilder.AddMarkupContent(80, "\r\n                ");
                            rowBuilder.OpenComponent<RadzenColumn>(81);
                            rowBuilder.AddComponentParameter(82, "SizeMD", 9);
                            rowBuilder.AddAttribute(83, "ChildContent", (RenderFragment)((inputColumnBuilder) => {
                                inputColumnBuilder.OpenComponent<RadzenCheckBox<bool>>(84);
                                inputColumnBuilder.AddComponentParameter(85, "Name", "CallEnabled");
                                inputColumnBuilder.AddComponentParameter(86, "Value", portSetting.CallEnabled);
                                inputColumnBuilder.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => portSetting.CallEnabled = value));
                                inputColumnBuilder.AddComponentParameter(88, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => portSetting.CallEnabled));
                                inputColumnBuilder.CloseComponent();
                            }
                            ));
                            rowBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(89, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenFormField>(90);
                        stackBuilder.AddComponentParameter(91, "Text", "Test Mobile Number");
                        stackBuilder.AddComponentParameter(92, "Variant", Variant.Text);
                        stackBuilder.AddAttribute(93, "ChildContent", (RenderFragment)((fieldBuilder) => {
                            fieldBuilder.OpenComponent<RadzenTextBox>(94);
                            fieldBuilder.AddComponentParameter(95, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(96, "Name", "TestMobileNumber");
                            // The test number is limited to 20 characters and has no validator, so
                            // it is optional.
                            fieldBuilder.AddComponentParameter(97, "MaxLength", (long)20);
                            fieldBuilder.AddComponentParameter(98, "Value", portSetting.TestMobileNumber);
                            fieldBuilder.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<string>(this, value => portSetting.TestMobileNumber = value));
                            fieldBuilder.AddComponentParameter(100, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => portSetting.TestMobileNumber));
                            fieldBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.CloseComponent();
                        stackBuilder.AddMarkupContent(101, "\r\n            ");
                        stackBuilder.OpenComponent<RadzenFormField>(102);
                        stackBuilder.AddComponentParameter(103, "Text", "Modified On");
                        stackBuilder.AddComponentParameter(104, "Variant", Variant.Text);
                        stackBuilder.AddAttribute(105, "ChildContent", (RenderFragment)((fieldBuilder) => {
                            // The picker binds a non-nullable DateTime. With the dd/MM/yyyy format
                            // it shows only the date, for example 05/03/2024 for 5 March.
                            fieldBuilder.OpenComponent<RadzenDatePicker<System.DateTime>>(106);
                            fieldBuilder.AddComponentParameter(107, "DateFormat", "dd/MM/yyyy");
                            fieldBuilder.AddComponentParameter(108, "Style", "display: block; width: 100%");
                            fieldBuilder.AddComponentParameter(109, "Name", "ModifiedOn");
                            fieldBuilder.AddComponentParameter(110, "Value", portSetting.ModifiedOn);
                            fieldBuilder.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<System.DateTime>(this, value => portSetting.ModifiedOn = value));
                            fieldBuilder.AddComponentParameter(112, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.DateTime>>)(() => portSetting.ModifiedOn));
                            fieldBuilder.CloseComponent();
                        }
                        ));
                        stackBuilder.CloseComponent();
                    }
                    ));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(113, "\r\n          ");
                    // The action row lays the buttons out horizontally at the right edge, with a
                    // 0.5rem gap between them.
                    formBuilder.OpenComponent<RadzenStack>(114);
                    formBuilder.AddComponentParameter(115, "Style", "margin-top:1rem;");
                    formBuilder.AddComponentParameter(116, "Orientation", Orientation.Horizontal);
                    formBuilder.AddComponentParameter(117, "AlignItems", AlignItems.Center);
                    formBuilder.AddComponentParameter(118, "JustifyContent", JustifyContent.End);
                    formBuilder.AddComponentParameter(119, "Gap", "0.5rem");
                    formBuilder.AddAttribute(120, "ChildContent", (RenderFragment)((buttonsBuilder) => {
                        buttonsBuilder.OpenComponent<RadzenButton>(121);
                        buttonsBuilder.AddComponentParameter(122, "ButtonStyle", ButtonStyle.Primary);
                        // ButtonType.Submit makes Save submit the form, which runs validation
                        // before FormSubmit.
                        buttonsBuilder.AddComponentParameter(123, "ButtonType", ButtonType.Submit);
                        buttonsBuilder.AddComponentParameter(124, "Icon", "save");
                        buttonsBuilder.AddComponentParameter(125, "Text", "Save");
                        buttonsBuilder.AddComponentParameter(126, "Variant", Variant.Flat);
                        buttonsBuilder.CloseComponent();
                        buttonsBuilder.AddMarkupContent(127, "\r\n                    ");
                        buttonsBuilder.OpenComponent<RadzenButton>(128);
                        buttonsBuilder.AddComponentParameter(129, "ButtonStyle", ButtonStyle.Light);
                        buttonsBuilder.AddComponentParameter(130, "Text", "Cancel");
                        buttonsBuilder.AddComponentParameter(131, "Variant", Variant.Flat);
                        // Cancel is a plain click button rather than a submit button, so it closes
                        // the dialog without running validation or saving.
                        buttonsBuilder.AddComponentParameter(132, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttonsBuilder.CloseComponent();
                    }
                    ));
                    formBuilder.CloseComponent();
                }
                ));
                columnBuilder.CloseComponent();
            }
            ));
            builder.CloseComponent();
        }
    }
}
