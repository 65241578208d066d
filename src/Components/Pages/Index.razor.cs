/*
 * Renders the landing page for signed-in users at the root route, building the markup directly in
 * C# through BuildRenderTree: a status badge, a title, a subtitle and a grid of four feature
 * tiles. Each tile comes from RenderFeatureTile, which takes the style strings, icon name and
 * label for that tile. The tile styles are built by joining the shared style constants with a
 * colour for each tile. Dispose stops and releases the polling timer field when one is set, and
 * does nothing when it is null.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Components.Layout;
using System.Net.Sockets;

namespace SCADAWEB.Components.Pages
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/")]
    public class Index : ComponentBase, IDisposable
    {
        /// <summary>
        /// Ends with an open background-color declaration, so callers add only a colour value; for
        /// example TileStyle + "#daeefe" completes the rule for the first tile.
        /// </summary>
        private const string TileStyle = "display: flex; flex-direction: column; align-items: center; justify-content: center; padding: 1.5rem 1rem; border-radius: 12px; transition: background 0.2s ease; background-color: ";
        /// <summary>
        /// Shared layout for the icon wrapper; each caller puts its own background declaration in
        /// front of it.
        /// </summary>
        private const string IconBoxStyle = "padding: 0.75rem; border-radius: 10px; display: flex; align-items: center; justify-content: center; margin-bottom: 0.75rem;";
        private const string IconSizeStyle = "font-size: 24px; width: 24px; height: 24px;";
        /// <summary>
        /// Added after each label's own font size, weight and colour, so all four labels share
        /// spacing and upper-case text.
        /// </summary>
        private const string LabelStyle = "letter-spacing: 0.5px; text-transform: uppercase;";

        [Inject] protected IJSRuntime JSRuntime { get; set; }

        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected DialogService DialogService { get; set; }

        [Inject] protected TooltipService TooltipService { get; set; }

        [Inject] protected ContextMenuService ContextMenuService { get; set; }

        [Inject] protected NotificationService NotificationService { get; set; }

        [Inject] protected ModbusService ModbusService { get; set; }

        [Inject] protected SecurityService Security { get; set; }


        protected decimal[] Temperatures = new decimal[6];



        protected override async Task OnInitializedAsync()
        {

        }


        /// <summary>
        /// Nullable, so Dispose can skip both calls when no timer has been assigned.
        /// </summary>
        private System.Timers.Timer? _pollingTimer;

        /// <summary>
        /// Stop runs before Dispose so the timer stops raising Elapsed before its resources are
        /// released.
        /// </summary>
        public void Dispose()
        {
            _pollingTimer?.Stop();
            _pollingTimer?.Dispose();
        }

        /// <summary>
        /// Each sequence number is a fixed literal for its call site, which lets Blazor match nodes
        /// between renders; reusing or renumbering them would make unchanged nodes look new.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Outermost full-height page container that centres the content column both ways.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "background-color: #ffffff; min-height: 100vh; display: flex; flex-direction: column; align-items: center; justify-content: center; padding: 2rem; font-family: system-ui, -apple-system, sans-serif;");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display: flex; flex-direction: column; align-items: center; text-align: center; max-width: 850px; width: 100%;");

            builder.AddMarkupContent(4, "<div style=\"display: flex; align-items: center; gap: 8px; background: #f0fdf4; color: #ff2800; padding: 6px 16px; border-radius: 20px; font-size: 0.75rem; font-weight: 700; letter-spacing: 1.5px; margin-bottom: 1.75rem; border: 1px solid #f7bbbb; background-color: #fdf1f0\"><span style=\"height: 8px; width: 8px; background-color: #22c55e; border-radius: 50%; display: inline-block;\"></span>\r\n            SYSTEM ONLINE\r\n        </div>\r\n        ");

            builder.OpenComponent<RadzenText>(5);
            builder.AddComponentParameter(6, "Text", "OptiSCADA");
            builder.AddComponentParameter(7, "TextStyle", TextStyle.H1);
            builder.AddComponentParameter(8, "Style", "font-weight: 500; letter-spacing: 8px; color: #000000; margin: 0 0 0.5rem 0; font-size: 3.5rem; font-family: Verdana");
            builder.CloseComponent();

            builder.AddMarkupContent(9, "\r\n        ");

            builder.OpenComponent<RadzenText>(10);
            builder.AddComponentParameter(11, "Text", "INDUSTRIAL SCADA SYSTEM");
            builder.AddComponentParameter(12, "TextStyle", TextStyle.Subtitle1);
            builder.AddComponentParameter(13, "Style", "letter-spacing: 4px; color: #ff2800; font-weight: 600; margin-bottom: 4rem; text-transform: uppercase; font-size: 0.9rem");
            builder.CloseComponent();

            builder.AddMarkupContent(14, "\r\n        ");

            // Grid with four equal columns; the four tiles below fill exactly one row, so a fifth
            // tile would wrap onto a second row unless the column count changes.
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "style", "width: 100%; max-width: 800px; background: #ffffff; border: 1px solid #e2e8f0; border-radius: 16px; box-shadow: 0 10px 30px rgba(15, 23, 42, 0.06); padding: 1.5rem; display: grid; grid-template-columns: repeat(4, 1fr); gap: 1rem;");

            // Each tile gets its own outer sequence, 17 to 20, because the helper reuses the same
            // inner numbers 0 to 9 on every call.
            RenderFeatureTile(builder, 17,
                TileStyle + "#daeefe",
                "background: #f1f5f9; " + IconBoxStyle,
                "layers",
                "color: #475569; " + IconSizeStyle,
                "font-size: 0.85rem; font-weight: 700; color: #1e293b; " + LabelStyle,
                "Integrate");

            // This tile's style is written out in full rather than built from TileStyle, so edits
            // to TileStyle do not reach it.
            RenderFeatureTile(builder, 18,
                "display: flex; flex-direction: column; align-items: center; justify-content: center; padding: 1.5rem 1rem; border-radius: 12px; background: #f0fdf4; background-color: #e0fbe8",
                "background: #dcfce7; " + IconBoxStyle,
                "monitoring",
                "color: #166534; " + IconSizeStyle,
                "font-size: 0.85rem; font-weight: 800; color: #14532d; " + LabelStyle,
                "Monitor");

            RenderFeatureTile(builder, 19,
                TileStyle + "#fefcd8",
                "background: #f1f5f9; " + IconBoxStyle,
                "analytics",
                "color: #475569; " + IconSizeStyle,
                "font-size: 0.85rem; font-weight: 700; color: #1e293b; " + LabelStyle,
                "Analyze");

            RenderFeatureTile(builder, 20,
                TileStyle + "#fcc6d2",
                "background: #fef2f2; " + IconBoxStyle,
                "notification_important",
                "color: #991b1b; " + IconSizeStyle,
                "font-size: 0.85rem; font-weight: 700; color: #7f1d1d; " + LabelStyle,
                "Alert");

            // Closes, in order, the grid, the centred column and the outer page container.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one tile: an outer div, an icon box holding a RadzenIcon, and a label div. Callers
        /// pass complete style strings, so the helper adds no styling of its own.
        /// </summary>
        private static void RenderFeatureTile(RenderTreeBuilder builder, int sequence, string tileStyle, string iconBoxStyle, string icon, string iconStyle, string labelStyle, string label)
        {
            // The region gives the helper its own sequence number space, so its 0 to 9 do not
            // clash with the caller's numbers or with the other tiles.
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", tileStyle);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", iconBoxStyle);
            builder.OpenComponent<RadzenIcon>(4);
            builder.AddComponentParameter(5, "Icon", icon);
            builder.AddComponentParameter(6, "Style", iconStyle);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", labelStyle);
            builder.AddContent(9, label);
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseRegion();
        }
    }
}
