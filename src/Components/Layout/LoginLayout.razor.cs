/*
 * Renders the frame for sign-in pages: a full-viewport background image under a dark translucent
 * overlay, and a centered column with a brand block above a frosted card that holds the routed
 * page. The whole tree is built by hand in BuildRenderTree from nested RenderFragment lambdas, and
 * the layout keeps no mutable state between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Radzen;

namespace SCADAWEB.Components.Layout
{
    public class LoginLayout : LayoutComponentBase
    {
        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] protected SecurityService Security { get; set; }

        /// <summary>
        /// Inline style for the card around the routed page. width 100% with max-width 420px lets
        /// the card fill a narrow screen but stop at 420px on a wide one, such as a 1920px
        /// viewport. The blur is set both unprefixed and with the -webkit- prefix, so browsers that
        /// only know the prefixed property still blur what lies behind the card.
        /// </summary>
        private const string CardStyle =
            "background: rgba(10, 25, 41, 0.75); " +
            "backdrop-filter: blur(12px); " +
            "-webkit-backdrop-filter: blur(12px); " +
            "border: 1px solid rgba(255, 255, 255, 0.1); " +
            "border-radius: 16px; " +
            "box-shadow: 0 20px 40px rgba(0,0,0,0.5); " +
            "width: 100%; " +
            "max-width: 420px; " +
            "padding: 40px 32px;";

        /// <summary>
        /// Sequence numbers 0 to 29 are literals that rise through the method, which is what
        /// Blazor's diff uses to match frames between renders, so a new frame needs a new, unused
        /// number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // RadzenComponents comes first so that dialogs, notifications, tooltips and context
            // menus raised through Radzen's services have a place to render on pages using this
            // layout.
            builder.OpenComponent<RadzenComponents>(0);
            builder.CloseComponent();

            builder.OpenComponent<RadzenLayout>(1);
            // The image covers the whole viewport on the outer layout, and the RadzenBody inside
            // it lays a 60% opaque dark tint over the image so the light text stays readable.
            builder.AddComponentParameter(2, "Style", "background: url('images/login.png') center center / cover no-repeat; min-height: 100vh;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<RadzenBody>(4);
                layout.AddComponentParameter(5, "Style", "background: rgba(0, 15, 30, 0.6); min-height: 100vh;");
                layout.AddAttribute(6, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenComponent<RadzenStack>(7);
                    body.AddComponentParameter(8, "JustifyContent", JustifyContent.Center);
                    body.AddComponentParameter(9, "AlignItems", AlignItems.Center);
                    body.AddComponentParameter(10, "Class", "rz-p-4");
                    body.AddComponentParameter(11, "Style", "min-height: 100vh;");
                    body.AddAttribute(12, "ChildContent", (RenderFragment)(page =>
                    {
                        page.OpenComponent<RadzenStack>(13);
                        page.AddComponentParameter(14, "AlignItems", AlignItems.Center);
                        page.AddComponentParameter(15, "Gap", "4");
                        page.AddComponentParameter(16, "Class", "rz-mb-6");
                        // Logo, title and subtitle are stacked and centered, and the bottom margin
                        // keeps them apart from the card below.
                        page.AddAttribute(17, "ChildContent", (RenderFragment)(brand =>
                        {
                            brand.OpenComponent<RadzenImage>(18);
                            brand.AddComponentParameter(19, "Path", "images/BRADAVEL LOGO.png");
                            brand.AddComponentParameter(20, "Style", "width: 120px; height: auto; opacity: 0.85;");
                            brand.CloseComponent();

                            brand.OpenComponent<RadzenText>(21);
                            brand.AddComponentParameter(22, "Text", "OptiSCADA");
                            brand.AddComponentParameter(23, "Style", "color: #ffffff; font-size: 48px; font-family: 'Segoe UI', sans-serif; letter-spacing: 4px; margin-bottom: 0");
                            brand.CloseComponent();

                            brand.OpenComponent<RadzenText>(24);
                            brand.AddComponentParameter(25, "Text", "SUPERVISORY CONTROL AND DATA ACQUISITION");
                            brand.AddComponentParameter(26, "Style", "color: #a0c0d8; font-size: 11px; font-family: 'Segoe UI', sans-serif; font-weight: 400; letter-spacing: 2px; opacity: 0.8;");
                            brand.CloseComponent();
                        }));
                        page.CloseComponent();

                        page.OpenElement(27, "div");
                        page.AddAttribute(28, "style", CardStyle);
                        // Body is the routed page's content, so whichever page uses this layout
                        // appears inside the card.
                        page.AddContent(29, Body);
                        page.CloseElement();
                    }));
                    body.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
