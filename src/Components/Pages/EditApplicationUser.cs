#pragma warning disable 1591

namespace SCADAWEB.Components.Pages
{
    public partial class EditApplicationUser : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Renders the edit form as one row with a single full-width column holding a template form
        /// bound to user.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sequence numbers passed to the builder must stay unique and stable within this
            // method, because the renderer uses them to diff one render against the next.
            __builder.OpenComponent<Radzen.Blazor.RadzenRow>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Radzen.Blazor.RadzenColumn>(2);
                __builder2.AddComponentParameter(3, "SizeMD", (object)((int?)12));
                __builder2.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Radzen.Blazor.RadzenTemplateForm<global::SCADAWEB.Models.ApplicationUser>>(5);
                    __builder3.AddComponentParameter(6, "Data", (object)(user));
                    // The form is hidden until user is loaded; its child content still reads
                    // user.UserName and the other user members directly.
                    __builder3.AddComponentParameter(7, "Visible", (object)(user != null));
                    // FormSubmit runs only when validation passes, so the required and compare
                    // validators below gate the update.
                    __builder3.AddComponentParameter(8, "Submit", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::SCADAWEB.Models.ApplicationUser>(this, FormSubmit)));
                    __builder3.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder4) => {
                        __builder4.OpenComponent<Radzen.Blazor.RadzenAlert>(10);
                        __builder4.AddComponentParameter(11, "Title", (object)("Cannot update user"));
                        __builder4.AddComponentParameter(12, "Shade", (object)global::Radzen.Shade.Lighter);
                        __builder4.AddComponentParameter(13, "Variant", (object)global::Radzen.Variant.Flat);
                        __builder4.AddComponentParameter(14, "Size", (object)global::Radzen.AlertSize.Small);
                        __builder4.AddComponentParameter(15, "AlertStyle", (object)global::Radzen.AlertStyle.Danger);
                        // Bound to errorVisible, which only FormSubmit sets after a failed update.
                        __builder4.AddComponentParameter(16, "Visible", (object)(errorVisible));
                        __builder4.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(18, error);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(19, "\r\n\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenStack>(20);
                        __builder4.AddComponentParameter(21, "Style", (object)("margin-bottom: 1rem;"));
                        __builder4.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenFormField>(23);
                            __builder5.AddComponentParameter(24, "Text", (object)("User name"));
                            __builder5.AddComponentParameter(25, "Variant", (object)global::Radzen.Variant.Outlined);
                            __builder5.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenTextBox>(27);
                                // The user name is displayed but disabled, so it cannot be edited
                                // here even though a change callback is wired.
                                __builder6.AddComponentParameter(28, "Disabled", (object)(true));
                                __builder6.AddComponentParameter(29, "Style", (object)("width: 100%"));
                                // The Name values are the keys the validators' Component
                                // parameters refer to.
                                __builder6.AddComponentParameter(30, "Name", (object)("UserName"));
                                __builder6.AddComponentParameter(31, "Value", (object)(user.UserName));
                                __builder6.AddComponentParameter(32, "ValueChanged", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => user.UserName = __value, user.UserName))));
                                __builder6.AddComponentParameter(33, "ValueExpression", (object)((global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => user.UserName)));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(34, "\r\n                ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenFormField>(35);
                            __builder5.AddComponentParameter(36, "Text", (object)("Email"));
                            __builder5.AddComponentParameter(37, "Variant", (object)global::Radzen.Variant.Outlined);
                            __builder5.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenTextBox>(39);
                                __builder6.AddComponentParameter(40, "Style", (object)("width: 100%"));
                                __builder6.AddComponentParameter(41, "Name", (object)("Email"));
                                __builder6.AddComponentParameter(42, "Value", (object)(user.Email));
                                __builder6.AddComponentParameter(43, "ValueChanged", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => user.Email = __value, user.Email))));
                                __builder6.AddComponentParameter(44, "ValueExpression", (object)((global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => user.Email)));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(45, "\r\n                ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenFormField>(46);
                            __builder5.AddComponentParameter(47, "Text", (object)("Roles"));
                            __builder5.AddComponentParameter(48, "Variant", (object)global::Radzen.Variant.Outlined);
                            __builder5.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                // Multiple-selection drop-down over roles, showing Name and
                                // storing Id; the selected ids are written back into userRoles,
                                // which FormSubmit maps to role objects.
                                __builder6.OpenComponent<Radzen.Blazor.RadzenDropDown<global::System.Collections.Generic.IEnumerable<string>>>(50);
                                __builder6.AddComponentParameter(51, "Data", (object)(roles));
                                __builder6.AddComponentParameter(52, "Multiple", (object)(true));
                                __builder6.AddComponentParameter(53, "Style", (object)("width: 100%"));
                                __builder6.AddComponentParameter(54, "TextProperty", (object)("Name"));
                                __builder6.AddComponentParameter(55, "ValueProperty", (object)("Id"));
                                __builder6.AddComponentParameter(56, "Name", (object)("Roles"));
                                __builder6.AddComponentParameter(57, "Value", (object)(userRoles));
                                __builder6.AddComponentParameter(58, "ValueChanged", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Collections.Generic.IEnumerable<string>>(this, __value => userRoles = __value)));
                                __builder6.AddComponentParameter(59, "ValueExpression", (object)((global::System.Linq.Expressions.Expression<global::System.Func<global::System.Collections.Generic.IEnumerable<string>>>)(() => userRoles)));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(60, "\r\n                ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenFormField>(61);
                            __builder5.AddComponentParameter(62, "Text", (object)("Password"));
                            __builder5.AddComponentParameter(63, "Variant", (object)global::Radzen.Variant.Outlined);
                            __builder5.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenPassword>(65);
                                __builder6.AddComponentParameter(66, "Style", (object)("display: block; width: 100%"));
                                __builder6.AddComponentParameter(67, "Name", (object)("Password"));
                                // Password is bound straight to the model passed to
                                // Security.UpdateUser.
                                __builder6.AddComponentParameter(68, "Value", (object)(user.Password));
                                __builder6.AddComponentParameter(69, "ValueChanged", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => user.Password = __value, user.Password))));
                                __builder6.AddComponentParameter(70, "ValueExpression", (object)((global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => user.Password)));
                                __builder6.CloseComponent();
                            }));
                            __builder5.AddAttribute(71, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                // Targets the "Password" field, so a value must be entered before
                                // the form can be saved.
                                __builder6.OpenComponent<Radzen.Blazor.RadzenRequiredValidator>(72);
                                __builder6.AddComponentParameter(73, "Component", (object)("Password"));
                                __builder6.AddComponentParameter(74, "Text", (object)("Password is required"));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(75, "\r\n                ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenFormField>(76);
                            __builder5.AddComponentParameter(77, "Text", (object)("Confirm Password"));
                            __builder5.AddComponentParameter(78, "Variant", (object)global::Radzen.Variant.Outlined);
                            __builder5.AddAttribute(79, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenPassword>(80);
                                __builder6.AddComponentParameter(81, "Style", (object)("display: block; width: 100%"));
                                __builder6.AddComponentParameter(82, "Name", (object)("ConfirmPassword"));
                                __builder6.AddComponentParameter(83, "Value", (object)(user.ConfirmPassword));
                                __builder6.AddComponentParameter(84, "ValueChanged", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => user.ConfirmPassword = __value, user.ConfirmPassword))));
                                __builder6.AddComponentParameter(85, "ValueExpression", (object)((global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => user.ConfirmPassword)));
                                __builder6.CloseComponent();
                            }));
                            __builder5.AddAttribute(86, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                // Compares the "ConfirmPassword" field with the current
                                // user.Password; the form will not submit while they differ.
                                __builder6.OpenComponent<Radzen.Blazor.RadzenCompareValidator>(87);
                                __builder6.AddComponentParameter(88, "Text", (object)("Passwords must match"));
                                __builder6.AddComponentParameter(89, "Component", (object)("ConfirmPassword"));
                                __builder6.AddComponentParameter(90, "Value", (object)(user.Password));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(91, "\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenStack>(92);
                        __builder4.AddComponentParameter(93, "Orientation", (object)global::Radzen.Orientation.Horizontal);
                        __builder4.AddComponentParameter(94, "AlignItems", (object)global::Radzen.AlignItems.Center);
                        __builder4.AddComponentParameter(95, "JustifyContent", (object)global::Radzen.JustifyContent.End);
                        __builder4.AddComponentParameter(96, "Gap", (object)("0.5rem"));
                        __builder4.AddAttribute(97, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenButton>(98);
                            // A submit button, so saving goes through form validation and then
                            // Submit, not a click handler.
                            __builder5.AddComponentParameter(99, "ButtonType", (object)global::Radzen.ButtonType.Submit);
                            __builder5.AddComponentParameter(100, "Icon", (object)("save"));
                            __builder5.AddComponentParameter(101, "Text", (object)("Save"));
                            __builder5.AddComponentParameter(102, "Variant", (object)global::Radzen.Variant.Flat);
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(103, "\r\n                    ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenButton>(104);
                            __builder5.AddComponentParameter(105, "ButtonStyle", (object)global::Radzen.ButtonStyle.Light);
                            __builder5.AddComponentParameter(106, "Text", (object)("Cancel"));
                            // Cancel closes the dialog with a null result and skips validation and
                            // saving.
                            __builder5.AddComponentParameter(107, "Click", (object)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelClick)));
                            __builder5.AddComponentParameter(108, "Variant", (object)global::Radzen.Variant.Flat);
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
