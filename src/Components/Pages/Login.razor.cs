/*
 * Renders the login page and reads error, info and redirectUrl from the query string in
 * OnInitializedAsync. BuildRenderTree emits the page title and heading, then nests render
 * fragments, each built in its own method: a row, a full-width column, a template form, a stack,
 * and finally two alerts above the login component. The form posts to account/login and passes the
 * redirect target along as an escaped query value, so that endpoint, not this class, checks the
 * credentials. A style block placed inside the form restyles the Radzen inputs and button within
 * the element that has the scada-login class.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Components.Layout;
using System.Collections.Specialized;
using System.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Identity;
using SCADAWEB;

namespace SCADAWEB.Components.Pages
{
    [Layout(typeof(LoginLayout))]
    [Route("/login")]
    public class Login : ComponentBase
    {
        /// <summary>
        /// Raw markup emitted unchanged inside the form. Every selector is limited to .scada-login,
        /// so it only affects the wrapper div that gets that class in RenderStackContent. The
        /// !important flags override the Radzen theme values.
        /// </summary>
        private const string LoginStyles = @"<style>
        /* Make internal inputs semi-transparent dark with light borders */
        .scada-login .rz-textbox, 
        .scada-login .rz-password-input {
            background-color: rgba(0, 0, 0, 0.4) !important;
            border: 1px solid rgba(255, 255, 255, 0.15) !important;
            color: #ffffff !important;
            height: 46px !important;
            border-radius: 6px !important;
        }

        /* Fix label/placeholder text colors */
        .scada-login .rz-label,
        .scada-login .rz-placeholder {
            color: #a0c0d8 !important;
        }

        /* Transform the login button into a high-tech glowing blue gradient */
        .scada-login .rz-button.rz-primary {
            background: linear-gradient(90deg, #1e6091, #1a75ff) !important;
            border: none !important;
            color: #ffffff !important;
            font-weight: 600 !important;
            letter-spacing: 1px !important;
            height: 46px !important;
            border-radius: 6px !important;
            box-shadow: 0 4px 12px rgba(26, 117, 255, 0.3) !important;
            text-transform: uppercase;
        }

        .scada-login .rz-button.rz-primary:hover {
            filter: brightness(1.1);
        }
    </style>

    ";

        [Inject] protected IJSRuntime JSRuntime { get; set; }

        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected DialogService DialogService { get; set; }

        [Inject] protected TooltipService TooltipService { get; set; }

        [Inject] protected ContextMenuService ContextMenuService { get; set; }

        [Inject] protected NotificationService NotificationService { get; set; }

        [Inject] protected SecurityService Security { get; set; }

        /// <summary>
        /// Set once from the query string in OnInitializedAsync. The two visibility flags come from
        /// the message strings, so each alert shows only when its message is non-empty.
        /// </summary>
        protected string redirectUrl;
        protected string error;
        protected string info;
        protected bool errorVisible;
        protected bool infoVisible;



        protected override async Task OnInitializedAsync()
        {
            // ParseQueryString decodes values, so for /login?error=Invalid%20login the error
            // becomes "Invalid login". Keys that are missing give null from Get.
            NameValueCollection parameters = HttpUtility.ParseQueryString(new Uri(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).ToString()).Query);

            error = parameters.Get("error");
            info = parameters.Get("info");
            redirectUrl = parameters.Get("redirectUrl");
            // Null and empty both give false, so ?error= with no value shows no alert.
            errorVisible = !string.IsNullOrEmpty(error);
            infoVisible = !string.IsNullOrEmpty(info);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The fragment writes the literal "Login" as the document title.
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(0, "Login")));
            builder.CloseComponent();

            builder.AddMarkupContent(2, "\r\n");

            builder.OpenComponent<RadzenText>(3);
            builder.AddComponentParameter(4, "Text", "Login");
            builder.AddComponentParameter(5, "TextStyle", TextStyle.H5);
            builder.AddComponentParameter(6, "class", "mb-4");
            builder.AddComponentParameter(7, "TagName", TagName.H2);
            builder.CloseComponent();

            builder.AddMarkupContent(8, "\r\n");

            builder.OpenComponent<RadzenRow>(9);
            // Child content is passed as method-group fragments, so each nested level is built in
            // its own method with sequence numbers starting again at 0.
            builder.AddAttribute(10, "ChildContent", new RenderFragment(RenderRowContent));
            builder.CloseComponent();
        }

        private void RenderRowContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "SizeMD", 12);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(RenderForm));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenTemplateForm<string>>(0);
            // A null redirectUrl becomes an empty value. A value of /dashboard is sent as
            // account/login?redirectUrl=%2Fdashboard, so it stays a single query parameter even if
            // it has its own ? or &.
            builder.AddComponentParameter(1, "Action", "account/login?redirectUrl=" + Uri.EscapeDataString(redirectUrl ?? string.Empty));
            builder.AddComponentParameter(2, "Data", "login");
            builder.AddComponentParameter(3, "Method", "post");
            // The EditContext argument is ignored; the lambda returns RenderFormContent as the
            // fragment for any context.
            builder.AddComponentParameter(4, "ChildContent", new RenderFragment<EditContext>(context => RenderFormContent));
            builder.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            // The style block comes before the stack so it sits in the markup next to the inputs
            // it targets.
            builder.AddMarkupContent(0, LoginStyles);

            builder.OpenComponent<RadzenStack>(1);
            builder.AddComponentParameter(2, "Gap", "24");
            builder.AddComponentParameter(3, "AlignItems", AlignItems.Center);
            builder.AddAttribute(4, "ChildContent", new RenderFragment(RenderStackContent));
            builder.CloseComponent();
        }

        private void RenderStackContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "Gap", "8");
            builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderHeader));
            builder.CloseComponent();

            builder.AddMarkupContent(4, "\r\n\r\n        ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "rz-w-100");
            // Both alerts are always added to the tree at fixed sequences 7 and 9, and only their
            // Visible parameter changes, so the tree shape stays the same between renders.
            RenderAlert(builder, 7, AlertStyle.Danger, errorVisible, error);
            builder.AddMarkupContent(8, "\r\n            ");
            RenderAlert(builder, 9, AlertStyle.Info, infoVisible, info);
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n\r\n        ");

            builder.OpenElement(11, "div");
            // LoginStyles selects on the scada-login class; renaming this class removes the custom
            // input and button styling.
            builder.AddAttribute(12, "class", "rz-w-100 scada-login");
            builder.OpenComponent<RadzenLogin>(13);
            // The reset-password and register options are turned off, leaving the username and
            // password fields and the LOGIN button.
            builder.AddComponentParameter(14, "AllowResetPassword", false);
            builder.AddComponentParameter(15, "AllowRegister", false);
            builder.AddComponentParameter(16, "FormFieldVariant", Variant.Text);
            builder.AddComponentParameter(17, "LoginText", "LOGIN");
            builder.AddComponentParameter(18, "UserText", "Username");
            builder.AddComponentParameter(19, "PasswordText", "Password");
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "border: 1px solid rgba(255, 255, 255, 0.25); border-radius: 50%; padding: 12px; width: 56px; height: 56px; display: flex; align-items: center; justify-content: center;");
            builder.OpenComponent<RadzenIcon>(2);
            builder.AddComponentParameter(3, "Icon", "lock_open");
            builder.AddComponentParameter(4, "Style", "color: #ffffff; font-size: 26px; font-weight: 300;");
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(5, "\r\n            ");

            builder.OpenComponent<RadzenText>(6);
            builder.AddComponentParameter(7, "Text", "LOGIN");
            builder.AddComponentParameter(8, "Style", "color: #ffffff; font-size: 18px; font-weight: 500; letter-spacing: 2px; margin-top: 8px;");
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps one alert in a region so its inner sequence numbers 0 to 6 do not clash with the
        /// caller's. The message may be null, which leaves the body empty; in both calls the
        /// visible flag is then false as well.
        /// </summary>
        private static void RenderAlert(RenderTreeBuilder builder, int sequence, AlertStyle alertStyle, bool visible, string message)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", alertStyle);
            builder.AddComponentParameter(5, "Visible", visible);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(content => content.AddContent(0, message)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
