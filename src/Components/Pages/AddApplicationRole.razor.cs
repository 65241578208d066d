/*
 * Renders an add-role form behind authorization and sends the entered role to
 * `Security.CreateRole`. `OnInitializedAsync` creates an empty `ApplicationRole`, and the render
 * tree binds its `Name` to a text box with a required-field validator. On submit, `FormSubmit`
 * creates the role and closes the current dialog. If it fails, the exception message goes into
 * `error` and `errorVisible` turns on a danger alert at the top of the form. Cancel closes the
 * dialog without saving.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.JSInterop;
using SCADAWEB;
using SCADAWEB.Components.Layout;
using SCADAWEB.Models;
using Radzen;
using Radzen.Blazor;
namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this route; the `Layout` attribute renders it inside
    /// `MainLayout`.
    /// </summary>
    [Authorize]
    [Route("/add-application-role")]
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(MainLayout))]
    public class AddApplicationRole : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        protected NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        protected DialogService DialogService { get; set; } = default!;

        [Inject]
        protected TooltipService TooltipService { get; set; } = default!;

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; } = default!;

        [Inject]
        protected NotificationService NotificationService { get; set; } = default!;

        [Inject]
        protected SecurityService Security { get; set; } = default!;
        /// <summary>
        /// This is the single instance bound to the form as its `Data`. The text box writes `Name`
        /// into it directly, so `FormSubmit` receives this same object.
        /// </summary>
        protected ApplicationRole role = default!;

        /// <summary>
        /// Holds the message of the last failed create and stays null until a failure happens. The
        /// alert's child content displays it.
        /// </summary>
        protected string error;
        /// <summary>
        /// Controls the alert's visibility. Nothing in this class sets it back to false, so after a
        /// first failure the alert stays shown and only its text changes.
        /// </summary>
        protected bool errorVisible;

        /// <summary>
        /// A fresh role is made on each initialization, so the form always opens empty. No await
        /// comes before the assignment, so `role` is set before the first render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            role = new SCADAWEB.Models.ApplicationRole();
        }

        /// <summary>
        /// The parameter shadows the field, but the form passes back its `Data`, which is the field
        /// itself.
        /// </summary>
        protected async Task FormSubmit(ApplicationRole role)
        {
            try
            {
                // `Close` runs only after `CreateRole` completes. If `CreateRole` throws, `Close`
                // is skipped and the dialog stays open showing the error.
                await Security.CreateRole(role);
                DialogService.Close();
            }
            catch (Exception ex)
            {
                // Because the callback was created with `this` as receiver, Blazor re-renders this
                // component after the handler returns, which makes the alert appear.
                errorVisible = true;
                error = ex.Message;
            }
        }

        /// <summary>
        /// Closes the dialog without passing a result and without touching `role`.
        /// </summary>
        protected async Task CancelClick()
        {
            DialogService.Close();
        }

        /// <summary>
        /// The integer sequence numbers are fixed literals so Blazor's diffing can match the same
        /// element across renders. They must stay unique and in increasing order within each
        /// builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<RadzenColumn>(2);
                rowBuilder.AddComponentParameter(3, "SizeMD", (int?)12);
                rowBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenTemplateForm<ApplicationRole>>(5);
                    columnBuilder.AddComponentParameter(6, "Data", role);
                    // `role` is already assigned before the first render, so this is true in
                    // practice.
                    columnBuilder.AddComponentParameter(7, "Visible", role != null);
                    // Pressing the submit button at 138 routes the form's submission here with the
                    // bound role.
                    columnBuilder.AddComponentParameter(8, "Submit", EventCallback.Factory.Create<ApplicationRole>(this, FormSubmit));
                    columnBuilder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                    {
                        formBuilder.OpenComponent<RadzenAlert>(10);
                        formBuilder.AddComponentParameter(11, "Title", "Cannot create role");
                        formBuilder.AddComponentParameter(12, "Shade", Shade.Lighter);
                        formBuilder.AddComponentParameter(13, "Variant", Variant.Flat);
                        formBuilder.AddComponentParameter(14, "Size", AlertSize.Small);
                        formBuilder.AddComponentParameter(15, "AlertStyle", AlertStyle.Danger);
                        // Bound per render, so the alert shows or hides on the next render after
                        // `errorVisible` changes.
                        formBuilder.AddComponentParameter(16, "Visible", errorVisible);
                        formBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(alertBuilder =>
                        {
                            alertBuilder.AddContent(18, error);
                        }));
                        formBuilder.CloseComponent();
                        formBuilder.AddMarkupContent(19, "\r\n\r\n            ");
                        formBuilder.OpenComponent<RadzenStack>(20);
                        formBuilder.AddComponentParameter(21, "Style", "margin-bottom: 1rem;");
                        formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(stackBuilder =>
                        {
                            stackBuilder.OpenComponent<RadzenFormField>(23);
                            stackBuilder.AddComponentParameter(24, "Text", "Name");
                            stackBuilder.AddComponentParameter(25, "Variant", Variant.Text);
                            stackBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(fieldBuilder =>
                            {
                                fieldBuilder.OpenComponent<RadzenTextBox>(27);
                                fieldBuilder.AddComponentParameter(28, "Style", "width: 100%");
                                // This `Name` string is how the validator at 122 finds this text
                                // box. Renaming one without the other detaches the validation.
                                fieldBuilder.AddComponentParameter(29, "Name", "Name");
                                fieldBuilder.AddComponentParameter(30, "Value", role.Name);
                                // Writes each edited value straight into `role.Name`, so no
                                // separate copy of the input exists.
                                fieldBuilder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => role.Name = value));
                                // The expression identifies `role.Name` as the field for the
                                // form's `EditContext`, which validation messages attach to.
                                fieldBuilder.AddComponentParameter(32, "ValueExpression", (Expression<Func<string>>)(() => role.Name));
                                fieldBuilder.CloseComponent();
                            }));
                            stackBuilder.AddAttribute(33, "Helper", (RenderFragment)(helperBuilder =>
                            {
                                helperBuilder.OpenComponent<RadzenRequiredValidator>(34);
                                // Targets the text box registered under `Name` at 113. An empty
                                // name displays "Name is required".
                                helperBuilder.AddComponentParameter(35, "Component", "Name");
                                helperBuilder.AddComponentParameter(36, "Text", "Name is required");
                                helperBuilder.CloseComponent();
                            }));
                            stackBuilder.CloseComponent();
                        }));
                        formBuilder.CloseComponent();
                        formBuilder.AddMarkupContent(37, "\r\n            ");
                        formBuilder.OpenComponent<RadzenStack>(38);
                        formBuilder.AddComponentParameter(39, "Orientation", Orientation.Horizontal);
                        formBuilder.AddComponentParameter(40, "AlignItems", AlignItems.Center);
                        formBuilder.AddComponentParameter(41, "JustifyContent", JustifyContent.End);
                        formBuilder.AddComponentParameter(42, "Gap", "0.5rem");
                        formBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(buttonsBuilder =>
                        {
                            buttonsBuilder.OpenComponent<RadzenButton>(44);
                            // Being a submit-type button, it triggers the form's submit instead of
                            // having its own click handler.
                            buttonsBuilder.AddComponentParameter(45, "ButtonType", ButtonType.Submit);
                            buttonsBuilder.AddComponentParameter(46, "Icon", "save");
                            buttonsBuilder.AddComponentParameter(47, "Text", "Save");
                            buttonsBuilder.AddComponentParameter(48, "Variant", Variant.Flat);
                            buttonsBuilder.CloseComponent();
                            buttonsBuilder.AddMarkupContent(49, "\r\n                    ");
                            buttonsBuilder.OpenComponent<RadzenButton>(50);
                            buttonsBuilder.AddComponentParameter(51, "ButtonStyle", ButtonStyle.Light);
                            buttonsBuilder.AddComponentParameter(52, "Text", "Cancel");
                            // This button is not a submit type, so it does not start form
                            // submission and simply calls `CancelClick`.
                            buttonsBuilder.AddComponentParameter(53, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelClick));
                            buttonsBuilder.AddComponentParameter(54, "Variant", Variant.Flat);
                            buttonsBuilder.CloseComponent();
                        }));
                        formBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
