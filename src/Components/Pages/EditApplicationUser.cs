/*
 * Builds the markup for the user edit page: one full-width row and column holding a template form
 * bound to the user field, shown only once that field is non-null. Inside the form, an error alert
 * driven by errorVisible and error sits above a stack of fields for user name, email, roles,
 * password and password confirmation, followed by Save and Cancel buttons. The text inputs write
 * straight back into user through their ValueChanged callbacks, while the roles drop-down writes
 * role Ids into userRoles instead. Save submits the form to FormSubmit, and Cancel calls
 * CancelClick; both live in the code-behind partial of the same class.
 */
#pragma warning disable 1591

namespace SCADAWEB.Components.Pages
{
    public partial class EditApplicationUser : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Each Open/Add call takes a sequence number that Blazor uses to match this tree against
        /// the previous render when diffing, so the numbers must stay fixed and rise in source
        /// order; reusing or reordering them makes updates mismatch or rebuild elements.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Radzen.Blazor.RadzenRow>(0);
            // Every ChildContent is a RenderFragment lambda, so each nesting level gets its own
            // builder (rowContent, columnContent, and so on) and runs when the parent component
            // renders its content, not when this method runs.
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((rowContent) => {
                rowContent.OpenComponent<Radzen.Blazor.RadzenColumn>(2);
                // SizeMD 12 makes the column span the full twelve-unit Radzen grid from medium
                // screens up.
                rowContent.AddComponentParameter(3, "SizeMD", (int?)12);
                rowContent.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((columnContent) => {
                    columnContent.OpenComponent<Radzen.Blazor.RadzenTemplateForm<SCADAWEB.Models.ApplicationUser>>(5);
                    // Data binds the form to the same user object that FormSubmit later receives,
                    // so edits in the fields below land in that object before any save.
                    columnContent.AddComponentParameter(6, "Data", user);
                    // Hides the whole form until OnInitializedAsync has loaded the user.
                    columnContent.AddComponentParameter(7, "Visible", user != null);
                    // Submit hands the form's Data to FormSubmit; Radzen raises it only after the
                    // form's validators, such as the password checks below, pass.
                    columnContent.AddComponentParameter(8, "Submit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<SCADAWEB.Models.ApplicationUser>(this, FormSubmit));
                    // The form's content is a RenderFragment<EditContext>; the context argument
                    // carries the form's edit context but is not read in this fragment.
                    columnContent.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (formContent) => {
                        // The alert shows save failures above the fields rather than in a separate
                        // popup.
                        formContent.OpenComponent<Radzen.Blazor.RadzenAlert>(10);
                        formContent.AddComponentParameter(11, "Title", "Cannot update user");
                        formContent.AddComponentParameter(12, "Shade", Radzen.Shade.Lighter);
                        formContent.AddComponentParameter(13, "Variant", Radzen.Variant.Flat);
                        formContent.AddComponentParameter(14, "Size", Radzen.AlertSize.Small);
                        formContent.AddComponentParameter(15, "AlertStyle", Radzen.AlertStyle.Danger);
                        // Stays hidden until FormSubmit catches an exception, sets errorVisible
                        // and stores the message in error.
                        formContent.AddComponentParameter(16, "Visible", errorVisible);
                        formContent.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((alertContent) => {
                            // AddContent renders error as text, so any HTML in an exception
                            // message is shown literally instead of being interpreted.
                            alertContent.AddContent(18, error);
                        }));
                        formContent.CloseComponent();
                        // Whitespace between sibling components, kept so the rendered HTML spacing
                        // matches the page markup.
                        formContent.AddMarkupContent(19, "\r\n\r\n            ");
                        formContent.OpenComponent<Radzen.Blazor.RadzenStack>(20);
                        // The bottom margin separates the field stack from the button row below.
                        formContent.AddComponentParameter(21, "Style", "margin-bottom: 1rem;");
                        formContent.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((fieldsContent) => {
                            fieldsContent.OpenComponent<Radzen.Blazor.RadzenFormField>(23);
                            fieldsContent.AddComponentParameter(24, "Text", "User name");
                            fieldsContent.AddComponentParameter(25, "Variant", Radzen.Variant.Outlined);
                            fieldsContent.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((userNameContent) => {
                                userNameContent.OpenComponent<Radzen.Blazor.RadzenTextBox>(27);
                                // The user name is shown but cannot be edited; the binding below
                                // stays in place, yet a disabled input gives the user no way to
                                // change it.
                                userNameContent.AddComponentParameter(28, "Disabled", true);
                                userNameContent.AddComponentParameter(29, "Style", "width: 100%");
                                userNameContent.AddComponentParameter(30, "Name", "UserName");
                                userNameContent.AddComponentParameter(31, "Value", user.UserName);
                                userNameContent.AddComponentParameter(32, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.UserName = value));
                                // ValueExpression names the bound property so the form can tie
                                // field state and validation messages to UserName.
                                userNameContent.AddComponentParameter(33, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.UserName));
                                userNameContent.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();
                            fieldsContent.AddMarkupContent(34, "\r\n                ");
                            fieldsContent.OpenComponent<Radzen.Blazor.RadzenFormField>(35);
                            fieldsContent.AddComponentParameter(36, "Text", "Email");
                            fieldsContent.AddComponentParameter(37, "Variant", Radzen.Variant.Outlined);
                            fieldsContent.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((emailContent) => {
                                emailContent.OpenComponent<Radzen.Blazor.RadzenTextBox>(39);
                                emailContent.AddComponentParameter(40, "Style", "width: 100%");
                                emailContent.AddComponentParameter(41, "Name", "Email");
                                // Email binds two-way to user.Email, so typed changes alter the
                                // user object at once; a cancelled edit leaves those changes in
                                // that instance.
                                emailContent.AddComponentParameter(42, "Value", user.Email);
                                emailContent.AddComponentParameter(43, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.Email = value));
                                emailContent.AddComponentParameter(44, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.Email));
                                emailContent.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();
                            fieldsContent.AddMarkupContent(45, "\r\n                ");
                            fieldsContent.OpenComponent<Radzen.Blazor.RadzenFormField>(46);
                            fieldsContent.AddComponentParameter(47, "Text", "Roles");
                            fieldsContent.AddComponentParameter(48, "Variant", Radzen.Variant.Outlined);
                            fieldsContent.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((rolesContent) => {
                                rolesContent.OpenComponent<Radzen.Blazor.RadzenDropDown<System.Collections.Generic.IEnumerable<string>>>(50);
                                // Lists every role from roles, shows each by Name and uses its Id
                                // as the value, so the selection is a sequence of Id strings;
                                // picking roles with Ids "a" and "c" sets userRoles to {"a", "c"}.
                                rolesContent.AddComponentParameter(51, "Data", roles);
                                // Multiple turns on multi-select, which is why the value type is
                                // IEnumerable<string> rather than a single string.
                                rolesContent.AddComponentParameter(52, "Multiple", true);
                                rolesContent.AddComponentParameter(53, "Style", "width: 100%");
                                rolesContent.AddComponentParameter(54, "TextProperty", "Name");
                                rolesContent.AddComponentParameter(55, "ValueProperty", "Id");
                                rolesContent.AddComponentParameter(56, "Name", "Roles");
                                // Selections go to the userRoles field, not to user.Roles;
                                // FormSubmit turns the Ids back into role objects before saving.
                                rolesContent.AddComponentParameter(57, "Value", userRoles);
                                rolesContent.AddComponentParameter(58, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Collections.Generic.IEnumerable<string>>(this, value => userRoles = value));
                                rolesContent.AddComponentParameter(59, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Collections.Generic.IEnumerable<string>>>)(() => userRoles));
                                rolesContent.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();
                            fieldsContent.AddMarkupContent(60, "\r\n                ");
                            fieldsContent.OpenComponent<Radzen.Blazor.RadzenFormField>(61);
                            fieldsContent.AddComponentParameter(62, "Text", "Password");
                            fieldsContent.AddComponentParameter(63, "Variant", Radzen.Variant.Outlined);
                            fieldsContent.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((passwordContent) => {
                                passwordContent.OpenComponent<Radzen.Blazor.RadzenPassword>(65);
                                passwordContent.AddComponentParameter(66, "Style", "display: block; width: 100%");
                                passwordContent.AddComponentParameter(67, "Name", "Password");
                                // The password field edits user.Password directly; with the
                                // required validator below, the form will not submit while it is
                                // empty, so a save goes through only with a password entered.
                                passwordContent.AddComponentParameter(68, "Value", user.Password);
                                passwordContent.AddComponentParameter(69, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.Password = value));
                                passwordContent.AddComponentParameter(70, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.Password));
                                passwordContent.CloseComponent();
                            }));
                            // Helper renders under the password field; the validator finds its
                            // input through Component, which must equal the input's Name,
                            // Password, or it will not validate that field.
                            fieldsContent.AddAttribute(71, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)((passwordHelper) => {
                                passwordHelper.OpenComponent<Radzen.Blazor.RadzenRequiredValidator>(72);
                                passwordHelper.AddComponentParameter(73, "Component", "Password");
                                passwordHelper.AddComponentParameter(74, "Text", "Password is required");
                                passwordHelper.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();
                            fieldsContent.AddMarkupContent(75, "\r\n                ");
                            fieldsContent.OpenComponent<Radzen.Blazor.RadzenFormField>(76);
                            fieldsContent.AddComponentParameter(77, "Text", "Confirm Password");
                            fieldsContent.AddComponentParameter(78, "Variant", Radzen.Variant.Outlined);
                            fieldsContent.AddAttribute(79, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((confirmContent) => {
                                confirmContent.OpenComponent<Radzen.Blazor.RadzenPassword>(80);
                                confirmContent.AddComponentParameter(81, "Style", "display: block; width: 100%");
                                confirmContent.AddComponentParameter(82, "Name", "ConfirmPassword");
                                // The confirmation is held on the user object as ConfirmPassword,
                                // next to Password.
                                confirmContent.AddComponentParameter(83, "Value", user.ConfirmPassword);
                                confirmContent.AddComponentParameter(84, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.ConfirmPassword = value));
                                confirmContent.AddComponentParameter(85, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.ConfirmPassword));
                                confirmContent.CloseComponent();
                            }));
                            fieldsContent.AddAttribute(86, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)((confirmHelper) => {
                                // Checks the ConfirmPassword input against user.Password as read
                                // when this fragment renders; since typing a password runs an
                                // EventCallback that re-renders the component, the comparison
                                // follows the latest value. With Password "abc" and confirmation
                                // "abd" the form shows "Passwords must match" and does not submit.
                                confirmHelper.OpenComponent<Radzen.Blazor.RadzenCompareValidator>(87);
                                confirmHelper.AddComponentParameter(88, "Text", "Passwords must match");
                                confirmHelper.AddComponentParameter(89, "Component", "ConfirmPassword");
                                confirmHelper.AddComponentParameter(90, "Value", user.Password);
                                confirmHelper.CloseComponent();
                            }));
                            fieldsContent.CloseComponent();
                        }));
                        formContent.CloseComponent();
                        formContent.AddMarkupContent(91, "\r\n            ");
                        formContent.OpenComponent<Radzen.Blazor.RadzenStack>(92);
                        // Lays the buttons out in one row, centred vertically and pushed to the
                        // right end.
                        formContent.AddComponentParameter(93, "Orientation", Radzen.Orientation.Horizontal);
                        formContent.AddComponentParameter(94, "AlignItems", Radzen.AlignItems.Center);
                        formContent.AddComponentParameter(95, "JustifyContent", Radzen.JustifyContent.End);
                        formContent.AddComponentParameter(96, "Gap", "0.5rem");
                        formContent.AddAttribute(97, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((buttonsContent) => {
                            buttonsContent.OpenComponent<Radzen.Blazor.RadzenButton>(98);
                            // Submit type makes this button submit the form, so validation runs
                            // first and FormSubmit is reached only through the form's Submit.
                            buttonsContent.AddComponentParameter(99, "ButtonType", Radzen.ButtonType.Submit);
                            buttonsContent.AddComponentParameter(100, "Icon", "save");
                            buttonsContent.AddComponentParameter(101, "Text", "Save");
                            buttonsContent.AddComponentParameter(102, "Variant", Radzen.Variant.Flat);
                            buttonsContent.CloseComponent();
                            buttonsContent.AddMarkupContent(103, "\r\n                    ");
                            buttonsContent.OpenComponent<Radzen.Blazor.RadzenButton>(104);
                            buttonsContent.AddComponentParameter(105, "ButtonStyle", Radzen.ButtonStyle.Light);
                            buttonsContent.AddComponentParameter(106, "Text", "Cancel");
                            // Cancel is a plain click button, not a submit, so it skips validation
                            // and goes straight to CancelClick without saving.
                            buttonsContent.AddComponentParameter(107, "Click", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelClick));
                            buttonsContent.AddComponentParameter(108, "Variant", Radzen.Variant.Flat);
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
#pragma warning restore 1591
