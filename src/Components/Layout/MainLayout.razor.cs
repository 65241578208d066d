/*
 * Renders the signed-in application frame: a header with a sidebar toggle, title and user menu, a
 * collapsible sidebar of navigation entries, and a body that hosts the routed page.
 * BuildRenderTree builds the tree by hand and first emits a CSS block whose class names the
 * header, body, sidebar and menu depend on. sidebarExpanded is the shared state: the toggle and
 * the sidebar's ExpandedChanged callback write it, and RadzenBody and RadzenSidebar both read it
 * on the next render. Choosing Logout in the profile menu calls Security.Logout.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Identity;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Radzen;


namespace SCADAWEB.Components.Layout
{
    public class MainLayout : LayoutComponentBase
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

        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Starts true, so the sidebar is open on first render. The callbacks that change it are
        /// created with this component as receiver, so Blazor re-renders the layout after each
        /// change and passes the new value to both RadzenBody and RadzenSidebar, which keeps the
        /// two in step.
        /// </summary>
        private bool sidebarExpanded = true;
        /// <summary>
        /// For example, true becomes false, and the re-render after the click passes false to both
        /// the body and the sidebar.
        /// </summary>
        private void SidebarToggleClick()
        {
            sidebarExpanded = !sidebarExpanded;
        }

        /// <summary>
        /// Only the Logout item is built with a Value. The Profile, Users and Roles items carry
        /// none, so their clicks fall through without calling Security.
        /// </summary>
        protected void ProfileMenuClick(RadzenProfileMenuItem args)
        {
            if (args.Value == "Logout")
            {
                Security.Logout();
            }
        }

        /// <summary>
        /// Sidebar entries as text, route path and icon name, shown in this order. No path has a
        /// leading slash, and Home uses the empty path. Adding a tuple here is enough to show a new
        /// entry, because BuildRenderTree loops over this array.
        /// </summary>
        private static readonly (string Text, string Path, string Icon)[] NavigationItems =
        {
            ("Home", "", "home"),
            ("Live Monitoring", "temperature--monitoring", "live_tv"),
            ("Device Manager", "device-configs", "add_to_queue"),
            ("Data Logs", "scada-device-logs", "web_stories"),
            ("Trend", "scada-trend", "chart_data"),
            ("Report", "report", "lab_profile"),
            ("Alarm Logs", "device-alarm-logs", "notifications_active"),
            ("Notifications", "user-notifications", "contact_phone"),
            ("Settings", "port-settings", "settings_heart"),
            ("AboutUs", "about-us", "group"),
        };

        /// <summary>
        /// Raw CSS emitted as markup on every render. Its class names must match the ones set in
        /// BuildRenderTree, so renaming one means renaming the other. The grid areas put the
        /// sidebar in the left column of both rows, with the header above the body on the right.
        /// The rz-navigation-item selectors reach into the markup that RadzenPanelMenu generates,
        /// and !important lets these rules win over the theme's own.
        /// </summary>
        private const string LayoutStyles = @"<style>
    /* Premium Root Layout Overrides */
    .app-layout-grid {
        grid-template-areas: 'rz-sidebar rz-header' 'rz-sidebar rz-body'; 
        background-color: #f1f5f9 !important; /* Soft neutral canvas */
    }

    /* Clean Elevated Header */
    .app-modern-header {
        background-color: #f1f5f9 !important; 
        box-shadow: none !important;
        height: 64px !important;
        display: flex;
        align-items: center;
        padding: 0 1.5rem !important;
    }

    .brand-stack {
        transition: opacity 0.2s ease;
    }

    /* Refined Floating Main Stage Body Container */
    .app-modern-body {
        background-color: #f8fafc !important; /* Premium dashboard background colors */
        border-top-left-radius: 24px !important; 
        margin-top: 4px !important; 
        margin-left: 4px !important;
        box-shadow: -4px -4px 12px rgba(15, 23, 42, 0.03);
        border-left: 1px solid rgba(226, 232, 240, 0.8);
        border-top: 1px solid rgba(226, 232, 240, 0.8);
        overflow-y: auto;
    }

    /* Removes deep internal structural container paddings that crush dashboard grids */
    .app-modern-body .rz-body-content {
        padding: 0 !important;
    }

    .layout-content-wrapper {
        padding: 1.5rem; /* Unified dashboard workspace spacing wrapper */
    }

    /* Premium Modern Sidebar */
    .app-modern-sidebar {
        background-color: #f1f5f9 !important;
        border-right: none !important;
        transition: width 0.2s cubic-bezier(0.4, 0, 0.2, 1) !important;
    }

    /* Modern Panel Menu Customizations */
    .custom-navigation-menu {
        background-color: transparent !important;
        width: 100% !important;
        padding: 0 12px !important;
    }

    /* Target Radzen's generated item links for consistent interactive styling */
    .custom-navigation-menu .rz-navigation-item-wrapper {
        margin-bottom: 4px !important;
        border-radius: 8px !important;
        overflow: hidden;
        transition: all 0.2s ease !important;
    }

    /* Hover effect matching modern ticket dashboards */
    .custom-navigation-menu .rz-navigation-item-wrapper:hover {
        background-color: rgba(14, 165, 233, 0.06) !important; /* Very soft subtle brand splash tint */
    }

    .custom-navigation-menu .rz-navigation-item-link {
        padding: 10px 16px !important;
        color: #475569 !important; /* Soft high contrast gray standard text */
        font-weight: 550 !important;
        font-size: 0.875rem !important;
    }

    /* Active state highlight tracking */
    .custom-navigation-menu .rz-navigation-item-active > .rz-navigation-item-wrapper {
        background-color: #ffffff !important;
        box-shadow: 0 4px 6px -1px rgba(0, 0, 0, 0.04), 0 2px 4px -1px rgba(0, 0, 0, 0.02) !important;
        border-left: 4px solid #16a34a !important; /* Matched to Success Green Accent from home views */
    }

    .custom-navigation-menu .rz-navigation-item-active .rz-navigation-item-link {
        color: #0f172a !important; /* Deep text value focus */
        font-weight: 700 !important;
    }

    .custom-navigation-menu .rz-navigation-item-icon {
        color: #64748b !important; /* Uniform secondary gray icon color profiles */
        font-size: 1.25rem !important;
        margin-right: 12px !important;
    }

    .custom-navigation-menu .rz-navigation-item-active .rz-navigation-item-icon {
        color: #16a34a !important; /* Icon reflects active accent colors */
    }
</style>";

        /// <summary>
        /// Sequence numbers 0 to 90 are literals that rise through the method, which lets Blazor's
        /// diff match frames across renders. Any new frame needs its own unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // RadzenComponents gives dialogs, notifications, tooltips and context menus raised
            // through Radzen's services a place to render.
            builder.OpenComponent<RadzenComponents>(0);
            builder.CloseComponent();

            // AddMarkupContent writes the string as raw HTML, so the style block is placed ahead
            // of the layout it styles.
            builder.AddMarkupContent(1, LayoutStyles);

            builder.OpenComponent<RadzenLayout>(2);
            builder.AddComponentParameter(3, "class", "app-layout-grid");
            // Children are added in the order header, body, sidebar. The grid areas in
            // LayoutStyles, not this order, decide where each one appears on screen.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<RadzenHeader>(5);
                layout.AddComponentParameter(6, "class", "app-modern-header");
                layout.AddComponentParameter(7, "Visible", true);
                layout.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenRow>(9);
                    header.AddComponentParameter(10, "JustifyContent", JustifyContent.SpaceBetween);
                    header.AddComponentParameter(11, "AlignItems", AlignItems.Center);
                    header.AddComponentParameter(12, "Gap", "0");
                    header.AddComponentParameter(13, "Style", "width: 100%;");
                    header.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<RadzenColumn>(15);
                        // Two size-6 columns split Radzen's 12-column row in half: the left holds
                        // the toggle and title, and the right holds the user menu, pushed to the
                        // end.
                        row.AddComponentParameter(16, "Size", (int?)6);
                        row.AddAttribute(17, "ChildContent", (RenderFragment)(column =>
                        {
                            column.OpenComponent<RadzenStack>(18);
                            column.AddComponentParameter(19, "AlignItems", AlignItems.Center);
                            column.AddComponentParameter(20, "Orientation", Orientation.Horizontal);
                            column.AddComponentParameter(21, "Gap", "12px");
                            column.AddAttribute(22, "ChildContent", (RenderFragment)(stack =>
                            {
                                stack.OpenComponent<RadzenSidebarToggle>(23);
                                // Because this component is the receiver, Blazor re-renders the
                                // layout after SidebarToggleClick, and that render carries the
                                // flipped flag to the body and the sidebar.
                                stack.AddComponentParameter(24, "Click", EventCallback.Factory.Create<EventArgs>(this, SidebarToggleClick));
                                stack.AddComponentParameter(25, "Style", "color: #334155; background: #ffffff; border-radius: 8px; box-shadow: 0 1px 2px 0 rgba(0,0,0,0.05); width: 38px; height: 38px; display: flex; align-items: center; justify-content: center;");
                                stack.CloseComponent();

                                stack.OpenComponent<RadzenStack>(26);
                                stack.AddComponentParameter(27, "Orientation", Orientation.Horizontal);
                                stack.AddComponentParameter(28, "AlignItems", AlignItems.Center);
                                stack.AddComponentParameter(29, "Gap", "8px");
                                stack.AddComponentParameter(30, "class", "brand-stack");
                                stack.AddAttribute(31, "ChildContent", (RenderFragment)(brand =>
                                {
                                    brand.OpenComponent<RadzenText>(32);
                                    brand.AddComponentParameter(33, "Text", "OptiSCADA");
                                    brand.AddComponentParameter(34, "Style", "color: #000000; font-size: 30px; text-align: center; font-weight: 500; font-family: Verdana");
                                    brand.CloseComponent();
                                }));
                                stack.CloseComponent();
                            }));
                            column.CloseComponent();
                        }));
                        row.CloseComponent();

                        row.OpenComponent<RadzenColumn>(35);
                        row.AddComponentParameter(36, "Size", (int?)6);
                        row.AddAttribute(37, "ChildContent", (RenderFragment)(column =>
                        {
                            column.OpenComponent<RadzenStack>(38);
                            column.AddComponentParameter(39, "AlignItems", AlignItems.Center);
                            column.AddComponentParameter(40, "Orientation", Orientation.Horizontal);
                            column.AddComponentParameter(41, "JustifyContent", JustifyContent.End);
                            column.AddComponentParameter(42, "Gap", "1rem");
                            column.AddAttribute(43, "ChildContent", (RenderFragment)(stack =>
                            {
                                stack.OpenComponent<RadzenProfileMenu>(44);
                                // Evaluated on each render, so the menu shows or hides according
                                // to Security.IsAuthenticated as of the layout's latest render.
                                stack.AddComponentParameter(45, "Visible", Security.IsAuthenticated());
                                // Every item click reaches ProfileMenuClick, which acts only on
                                // the item whose Value is Logout.
                                stack.AddComponentParameter(46, "Click", EventCallback.Factory.Create<RadzenProfileMenuItem>(this, ProfileMenuClick));
                                stack.AddComponentParameter(47, "Style", "border-radius: 8px");
                                stack.AddAttribute(48, "ChildContent", (RenderFragment)(menu =>
                                {
                                    menu.OpenComponent<RadzenProfileMenuItem>(49);
                                    menu.AddComponentParameter(50, "Path", "profile");
                                    menu.AddComponentParameter(51, "Icon", "settings");
                                    menu.AddComponentParameter(52, "Text", "Profile");
                                    menu.CloseComponent();

                                    menu.OpenComponent<RadzenProfileMenuItem>(53);
                                    menu.AddComponentParameter(54, "Path", "application-users");
                                    menu.AddComponentParameter(55, "Icon", "person");
                                    menu.AddComponentParameter(56, "Text", "Users");
                                    menu.CloseComponent();

                                    menu.OpenComponent<RadzenProfileMenuItem>(57);
                                    menu.AddComponentParameter(58, "Path", "application-roles");
                                    menu.AddComponentParameter(59, "Icon", "security");
                                    menu.AddComponentParameter(60, "Text", "Roles");
                                    menu.CloseComponent();

                                    menu.OpenComponent<RadzenProfileMenuItem>(61);
                                    menu.AddComponentParameter(62, "Text", "Logout");
                                    // This Value must stay identical to the literal that
                                    // ProfileMenuClick compares against. The Text can change
                                    // freely.
                                    menu.AddComponentParameter(63, "Value", "Logout");
                                    menu.AddComponentParameter(64, "Icon", "power_settings_new");
                                    menu.CloseComponent();
                                }));
                                stack.AddAttribute(65, "Template", (RenderFragment)(template =>
                                {
                                    // The menu's label is the user's email. The null-conditional
                                    // yields null when Security.User is null, and AddContent then
                                    // renders nothing instead of throwing.
                                    template.AddContent(66, Security.User?.Email);
                                }));
                                stack.CloseComponent();
                            }));
                            column.CloseComponent();
                        }));
                        row.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                layout.CloseComponent();

                layout.OpenComponent<RadzenBody>(67);
                // Takes the same flag as the sidebar so the body's width follows the sidebar's
                // state.
                layout.AddComponentParameter(68, "Expanded", sidebarExpanded);
                layout.AddComponentParameter(69, "class", "app-modern-body");
                layout.AddAttribute(70, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenElement(71, "div");
                    body.AddAttribute(72, "class", "layout-content-wrapper");
                    // LayoutStyles removes Radzen's inner body padding, and this wrapper puts back
                    // a uniform 1.5rem around the routed page.
                    body.AddContent(73, Body);
                    body.CloseElement();
                }));
                layout.CloseComponent();

                layout.OpenComponent<RadzenSidebar>(74);
                layout.AddComponentParameter(75, "class", "app-modern-sidebar");
                // Sets the expanded sidebar to 260px wide. The width transition on
                // app-modern-sidebar animates changes to that width.
                layout.AddComponentParameter(76, "Style", "width: 260px");
                layout.AddComponentParameter(77, "Expanded", sidebarExpanded);
                // Lets the sidebar write its own expand or collapse back into the shared field, so
                // a change started by the sidebar also reaches RadzenBody on the following render.
                layout.AddComponentParameter(78, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { sidebarExpanded = value; }));
                layout.AddAttribute(79, "ChildContent", (RenderFragment)(sidebar =>
                {
                    sidebar.OpenComponent<RadzenStack>(80);
                    sidebar.AddComponentParameter(81, "JustifyContent", JustifyContent.SpaceBetween);
                    sidebar.AddComponentParameter(82, "Style", "height: 100%; width: 100%; padding-top: 16px; padding-bottom: 16px;");
                    sidebar.AddAttribute(83, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<RadzenPanelMenu>(84);
                        stack.AddComponentParameter(85, "class", "custom-navigation-menu");
                        stack.AddAttribute(86, "ChildContent", (RenderFragment)(menu =>
                        {
                            // Every entry reuses sequence numbers 87 to 90. Without keys, Blazor
                            // matches the generated items by position, which is the usual pattern
                            // inside a loop.
                            foreach (var item in NavigationItems)
                            {
                                menu.OpenComponent<RadzenPanelMenuItem>(87);
                                menu.AddComponentParameter(88, "Text", item.Text);
                                menu.AddComponentParameter(89, "Path", item.Path);
                                menu.AddComponentParameter(90, "Icon", item.Icon);
                                menu.CloseComponent();
                            }
                        }));
                        stack.CloseComponent();
                    }));
                    sidebar.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }
        [Inject]
        private CookieThemeService CookieThemeService { get; set; }
    }
}
