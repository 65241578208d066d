/*
 * A routed page, open only to signed-in users, that creates a new application user through a
 * Radzen template form whose render tree is built by hand in BuildRenderTree. OnInitializedAsync
 * first creates an empty user model and then loads the roles that feed the multi-select dropdown.
 * Field edits write straight into that model, and the chosen roles are kept as a separate list of
 * ids in userRoles. When a submit passes validation, FormSubmit turns those ids into role objects,
 * asks the security service to create the user and closes the dialog. If creation fails, the
 * exception message appears in an alert inside the form.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Components.Layout;
using SCADAWEB.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Authorize blocks anonymous users, Layout wraps the page in MainLayout, and Route makes the
    /// component reachable at the given path.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/add-application-user")]
    public class AddApplicationUser : ComponentBase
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
        /// The security service supplies both the role list and the user-creation call, and both
        /// are awaited.
        /// </summary>
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// This stays null until GetRoles returns, and the roles dropdown's Data is bound to it on
        /// every render.
        /// </summary>
        protected IEnumerable<ApplicationRole> roles;

        /// <summary>
        /// The model the form edits, and each field's ValueChanged callback writes into it
        /// directly, so it always holds the latest input.
        /// </summary>
        protected ApplicationUser user;

        /// <summary>
        /// The only place these two values are set is the catch in FormSubmit, and they are set
        /// together so the alert shows the message of the most recent failure.
        /// </summary>
        protected string error;
        protected bool errorVisible;

        /// <summary>
        /// The selected role ids, starting empty so the Contains call in FormSubmit works when no
        /// role was picked; they are ids because the dropdown's ValueProperty is Id.
        /// </summary>
        protected IEnumerable<string> userRoles = Enumerable.Empty<string>();
        /// <summary>
        /// The user is assigned before the await, so the render Blazor performs while GetRoles is
        /// still pending already has a model to bind; a second render follows once the method
        /// completes and the roles are filled in.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            user = new ApplicationUser();

            roles = await Security.GetRoles();
        }
        /// <summary>
        /// Raised through the template form's Submit callback after validation passes; the
        /// parameter is the form's Data, which is the same object as the user field.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit(SCADAWEB.Models.ApplicationUser user)
        {
            try
            {
                // Keeps each role whose Id was selected, in the order of roles, not the order of
                // selection. For example, with roles Admin (Id "1") and Ops (Id "2") and userRoles
                // holding "2", user.Roles becomes a list with only Ops. Ids that match no role are
                // silently dropped.
                user.Roles = roles.Where(role => userRoles.Contains(role.Id)).ToList();
                        
                // If CreateUser throws, the Close call below is skipped, so the dialog stays open
                // and shows the error instead.
                await Security.CreateUser(user);
                // Closes the dialog with a null result, so the caller receives no created-user
                // object back.
                DialogService.Close(null);
            }
            catch (System.Exception ex)
            {
                // Because the callback was created with this component as its receiver, the page
                // re-renders after the handler finishes, which makes the alert appear.
                errorVisible = true;
                error = ex.Message;
            }
        }

        protected async System.Threading.Tasks.Task CancelClick()
        {
            // Closes the dialog without validating or creating anything.
            DialogService.Close(null);
        }

        /// <summary>
        /// The sequence numbers are fixed literals, so the renderer can match frames between
        /// renders; reusing a number or making it depend on data would break that diffing. Child
        /// content is passed as nested RenderFragment lambdas, and each Open call is paired with a
        /// Close.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowContent =>
            {
                rowContent.OpenComponent<RadzenColumn>(2);
                rowContent.AddComponentParameter(3, "SizeMD", (int?)12);
                rowContent.AddAttribute(4, "ChildContent", (RenderFragment)(columnContent =>
                {
                    columnContent.OpenComponent<RadzenTemplateForm<ApplicationUser>>(5);
                    columnContent.AddComponentParameter(6, "Data", user);
                    // While user is null the form stays hidden; user is set at the start of
                    // initialization, before any render.
                    columnContent.AddComponentParameter(7, "Visible", user != null);
                    columnContent.AddComponentParameter(8, "Submit", EventCallback.Factory.Create<ApplicationUser>(this, FormSubmit));
                    // The form's ChildContent receives its EditContext; this fragment does not use
                    // it, because the validators find their inputs by Name instead.
                    columnContent.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formContent =>
                    {
                        formContent.OpenComponent<RadzenAlert>(10);
                        formContent.AddComponentParameter(11, "Title", "Cannot create user");
                        formContent.AddComponentParameter(12, "Shade", Shade.Lighter);
                        formContent.AddComponentParameter(13, "Variant", Variant.Flat);
                        formContent.AddComponentParameter(14, "Size", AlertSize.Small);
                        formContent.AddComponentParameter(15, "AlertStyle", AlertStyle.Danger);
                        // The alert is rendered in the tree on every pass, but it is shown only
                        // after a failed submit has set errorVisible.
                        formContent.AddComponentParameter(16, "Visible", errorVisible);
                        formContent.AddAttribute(17, "ChildContent", (RenderFragment)(alertContent =>
                        {
                            alertContent.AddContent(18, error);
                        }));
                        formContent.CloseComponent();

                        formContent.OpenComponent<RadzenStack>(20);
                        formContent.AddComponentParameter(21, "Style", "margin-bottom: 1rem;");
                        formContent.AddAttribute(22, "ChildContent", (RenderFragment)(fieldsContent =>
                        {
                            fieldsContent.OpenComponent<RadzenFormField>(23);
                            fieldsContent.AddComponentParameter(24, "Text", "Email");
                            fieldsContent.AddComponentParameter(25, "Variant", Variant.Text);
                            fieldsContent.AddAttribute(26, "ChildContent", (RenderFragment)(emailContent =>
                            {
                                emailContent.OpenComponent<RadzenTextBox>(27);
                                emailContent.AddComponentParameter(28, "Style", "width: 100%");
                                emailContent.AddComponentParameter(29, "Name", "Email");
                                // Value, ValueChanged and ValueExpression together give two-way
                                // binding: Value shows the model, ValueChanged writes edits back,
                                // and ValueExpression identifies the field for the form's
                                // validation.
                                emailContent.AddComponentParameter(30, "Value", user.Email);
                                emailContent.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.Email = value));
                                emailContent.AddComponentParameter(32, "ValueExpression", (Expression<Func<string>>)(() => user.Email));
                                emailContent.CloseComponent();
                            }));
                            fieldsContent.AddAttribute(33, "Helper", (RenderFragment)(emailHelper =>
                            {
                                emailHelper.OpenComponent<RadzenRequiredValidator>(34);
                                // Must match the Name given to the text box above; if one is
                                // renamed without the other, the validator no longer finds its
                                // input.
                                emailHelper.AddComponentParameter(35, "Component", "Email");
                                emailHelper.AddComponentParameter(36, "Text", "Email is required");
                                emailHelper.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();

                            fieldsContent.OpenComponent<RadzenFormField>(38);
                            fieldsContent.AddComponentParameter(39, "Text", "Roles");
                            fieldsContent.AddComponentParameter(40, "Variant", Variant.Text);
                            fieldsContent.AddAttribute(41, "ChildContent", (RenderFragment)(rolesContent =>
                            {
                                rolesContent.OpenComponent<RadzenDropDown<IEnumerable<string>>>(42);
                                // Shows each role's Name and stores its Id, and because Multiple
                                // is set, the selected value is a collection of id strings.
                                rolesContent.AddComponentParameter(43, "Data", roles);
                                rolesContent.AddComponentParameter(44, "Multiple", true);
                                rolesContent.AddComponentParameter(45, "Style", "width: 100%");
                                rolesContent.AddComponentParameter(46, "TextProperty", "Name");
                                rolesContent.AddComponentParameter(47, "ValueProperty", "Id");
                                rolesContent.AddComponentParameter(48, "Name", "Roles");
                                rolesContent.AddComponentParameter(49, "Value", userRoles);
                                // Only userRoles is updated here; user.Roles is filled from these
                                // ids at submit time.
                                rolesContent.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, value => userRoles = value));
                                rolesContent.AddComponentParameter(51, "ValueExpression", (Expression<Func<IEnumerable<string>>>)(() => userRoles));
                                rolesContent.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();

                            fieldsContent.OpenComponent<RadzenFormField>(53);
                            fieldsContent.AddComponentParameter(54, "Text", "Password");
                            fieldsContent.AddComponentParameter(55, "Variant", Variant.Text);
                            fieldsContent.AddAttribute(56, "ChildContent", (RenderFragment)(passwordContent =>
                            {
                                passwordContent.OpenComponent<RadzenPassword>(57);
                                passwordContent.AddComponentParameter(58, "Style", "display: block; width: 100%");
                                passwordContent.AddComponentParameter(59, "Name", "Password");
                                passwordContent.AddComponentParameter(60, "Value", user.Password);
                                // Every password change goes through this callback and causes a
                                // re-render, so the compare validator below is rebuilt with the
                                // current password.
                                passwordContent.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.Password = value));
                                passwordContent.AddComponentParameter(62, "ValueExpression", (Expression<Func<string>>)(() => user.Password));
                                passwordContent.CloseComponent();
                            }));
                            fieldsContent.AddAttribute(63, "Helper", (RenderFragment)(passwordHelper =>
                            {
                                passwordHelper.OpenComponent<RadzenRequiredValidator>(64);
                                passwordHelper.AddComponentParameter(65, "Component", "Password");
                                passwordHelper.AddComponentParameter(66, "Text", "Password is required");
                                passwordHelper.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();

                            fieldsContent.OpenComponent<RadzenFormField>(68);
                            fieldsContent.AddComponentParameter(69, "Text", "Confirm Password");
                            fieldsContent.AddComponentParameter(70, "Variant", Variant.Text);
                            fieldsContent.AddAttribute(71, "ChildContent", (RenderFragment)(confirmContent =>
                            {
                                confirmContent.OpenComponent<RadzenPassword>(72);
                                confirmContent.AddComponentParameter(73, "Style", "display: block; width: 100%");
                                confirmContent.AddComponentParameter(74, "Name", "ConfirmPassword");
                                // ConfirmPassword is bound like the other fields, and only the
                                // compare validator below links it to Password.
                                confirmContent.AddComponentParameter(75, "Value", user.ConfirmPassword);
                                confirmContent.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.ConfirmPassword = value));
                                confirmContent.AddComponentParameter(77, "ValueExpression", (Expression<Func<string>>)(() => user.ConfirmPassword));
                                confirmContent.CloseComponent();
                            }));
                            fieldsContent.AddAttribute(78, "Helper", (RenderFragment)(confirmHelper =>
                            {
                                confirmHelper.OpenComponent<RadzenRequiredValidator>(79);
                                confirmHelper.AddComponentParameter(80, "Component", "ConfirmPassword");
                                confirmHelper.AddComponentParameter(81, "Text", "ConfirmPassword is required");
                                confirmHelper.CloseComponent();

                                // Checks the ConfirmPassword input against user.Password as read
                                // during this render, so a changed password re-triggers the
                                // comparison on the next validation.
                                confirmHelper.OpenComponent<RadzenCompareValidator>(83);
                                confirmHelper.AddComponentParameter(84, "Text", "Passwords must match");
                                confirmHelper.AddComponentParameter(85, "Component", "ConfirmPassword");
                                // The validator's Value parameter is object-typed; a null password
                                // compares as null, and the required validators report those empty
                                // fields.
                                confirmHelper.AddComponentParameter(86, "Value", user.Password);
                                confirmHelper.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();
                        }));
                        formContent.CloseComponent();

                        formContent.OpenComponent<RadzenStack>(88);
                        formContent.AddComponentParameter(89, "Orientation", Orientation.Horizontal);
                        formContent.AddComponentParameter(90, "AlignItems", AlignItems.Center);
                        formContent.AddComponentParameter(91, "JustifyContent", JustifyContent.End);
                        formContent.AddComponentParameter(92, "Gap", "0.5rem");
                        formContent.AddAttribute(93, "ChildContent", (RenderFragment)(buttonsContent =>
                        {
                            buttonsContent.OpenComponent<RadzenButton>(94);
                            // As a Submit button it submits the enclosing form, which runs the
                            // validators and, if they all pass, calls FormSubmit; no Click handler
                            // is needed.
                            buttonsContent.AddComponentParameter(95, "ButtonType", ButtonType.Submit);
                            buttonsContent.AddComponentParameter(96, "Icon", "save");
                            buttonsContent.AddComponentParameter(97, "Text", "Save");
                            buttonsContent.AddComponentParameter(98, "Variant", Variant.Flat);
                            buttonsContent.CloseComponent();

                            buttonsContent.OpenComponent<RadzenButton>(100);
                            buttonsContent.AddComponentParameter(101, "ButtonStyle", ButtonStyle.Light);
                            buttonsContent.AddComponentParameter(102, "Text", "Cancel");
                            // Cancel goes through its Click callback instead of form submission,
                            // so it closes the dialog even when the fields are empty or invalid.
                            buttonsContent.AddComponentParameter(103, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelClick));
                            buttonsContent.AddComponentParameter(104, "Variant", Variant.Flat);
                            buttonsContent.CloseComponent();
                        }));
                        formContent.CloseComponent();
                    }));
                    columnContent.CloseComponent();
                }));
                rowContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
