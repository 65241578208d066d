/*
 * A Blazor page at /device-configs, open to the Admin and Engineer roles, that lists device
 * configuration records in a Radzen data grid whose markup is built by hand in BuildRenderTree.
 * Rows are fetched through SCADAService when the page initialises and again on each search input,
 * with one dynamic filter that matches the search text against seven string properties. Add,
 * double-click edit and delete go through dialogs or the service and then reload the grid, while
 * the Live button hands the whole row to a read-only dialog. Export reuses the grid's current
 * filter, sort and visible columns together with the search text. grid0 is only assigned by the
 * reference capture during rendering, so every handler that touches it assumes the grid has
 * already rendered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;
using Radzen;
using Radzen.Blazor;

namespace SCADAWEB.Components.Pages
{
    [Authorize(Roles = "Admin,Engineer")]
    [Microsoft.AspNetCore.Components.Layout(typeof(SCADAWEB.Components.Layout.MainLayout))]
    [Route("/device-configs")]
    public class DeviceConfigs : ComponentBase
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
        public SCADAService SCADAService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Bound as the grid's Data at render time, so assigning a new result here changes the rows
        /// only once the component re-renders. It stays null until OnInitializedAsync has finished
        /// its first query.
        /// </summary>
        protected IEnumerable<SCADAWEB.Models.SCADA.DeviceConfig> deviceConfigs;

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree and null before the first
        /// render. Search, add, edit, delete and export all dereference it.
        /// </summary>
        protected RadzenDataGrid<SCADAWEB.Models.SCADA.DeviceConfig> grid0;
        /// <summary>
        /// The current search-box text. Both the grid query and ExportClick use it, so an export is
        /// narrowed by the same text as the rows on screen.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Bound to the text box's oninput, so it runs on every keystroke. The interpolation turns
        /// a null value into an empty string. The grid moves to page 0 before the new rows arrive,
        /// so a smaller result is never shown from a page past its end.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            await grid0.GoToPage(0);

            // The filter is a dynamic LINQ string in which @0 is bound to FilterParameters[0], so
            // the search text is passed as a parameter and not spliced into the expression. A row
            // matches when any of the seven columns contains the text: "Pump" matches DeviceName
            // "Pump 1" or Location "Pump house".
            deviceConfigs = await SCADAService.GetDeviceConfigs(new Query
{
Filter = $@"i => i.DeviceName.Contains(@0) || i.Location.Contains(@0) || i.Ipaddress.Contains(@0) || i.RegisterType.Contains(@0) || i.DataType.Contains(@0) || i.ParameterName.Contains(@0) || i.Unit.Contains(@0)",
                FilterParameters = new object[] { search }
});
        }
        /// <summary>
        /// Runs the same query as Search, so the first load is already narrowed by whatever search
        /// holds at that point.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            deviceConfigs = await SCADAService.GetDeviceConfigs(new Query
{
Filter = $@"i => i.DeviceName.Contains(@0) || i.Location.Contains(@0) || i.Ipaddress.Contains(@0) || i.RegisterType.Contains(@0) || i.DataType.Contains(@0) || i.ParameterName.Contains(@0) || i.Unit.Contains(@0)",
                FilterParameters = new object[] { search }
});
        }

        /// <summary>
        /// OpenAsync completes only when the dialog closes, so the reload that follows picks up a
        /// record the dialog may have added. The dialog receives no parameters.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddDeviceConfig>("Add DeviceConfig", null);
            await grid0.Reload();
        }

        /// <summary>
        /// Wired to the grid's RowDoubleClick, and args.Data is the clicked row.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<SCADAWEB.Models.SCADA.DeviceConfig> args)
        {
            // Only the key is passed, so the edit dialog loads its own copy of the record. The
            // grid is reloaded afterwards, as after an add.
            await DialogService.OpenAsync<EditDeviceConfig>("Edit DeviceConfig", new Dictionary<string, object> { {"ConfigId", args.Data.ConfigId} });
            await grid0.Reload();
        }


        /// <summary>
        /// Unlike EditRow, this passes the whole row object as the DeviceConfig parameter, not just
        /// its key. The dialog has a fixed size of 400 by 450 pixels and closes on an overlay
        /// click, and no grid reload follows it.
        /// </summary>
        private async Task ViewLiveValue(MouseEventArgs args, DeviceConfig deviceConfig)
        {
            await DialogService.OpenAsync<ScadaLiveValueDialog>(
                "Live Device Reading",
                new Dictionary<string, object>
                {
            { "DeviceConfig", deviceConfig }
                },
                new DialogOptions
                {
                    Width = "400px",
                    Height = "450px",
                    CloseDialogOnOverlayClick = true
                }
            );
        }

        /// <summary>
        /// Called from the delete column with the row captured by that cell's template.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, SCADAWEB.Models.SCADA.DeviceConfig deviceConfig)
        {
            try
            {
                // Confirm yields a nullable bool, so comparing with true treats a dismissed dialog
                // (null) the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await SCADAService.DeleteDeviceConfig(deviceConfig.ConfigId);
                    // The grid is reloaded only when the service returns a non-null result, so a
                    // null result leaves the rows unchanged without any message.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // An exception from the confirm, the delete or the reload is swallowed at this
                // point and reported as a single generic error notification.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete DeviceConfig"
                });
            }
        }

        /// <summary>
        /// Routing by the item's Value: "csv" exports CSV only, "xlsx" exports Excel only, and a
        /// null item also exports Excel. Any other value exports nothing.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // ExportFilter gets the grid's own filter, the search text and the same seven
                // property names that the search query uses. Select lists the visible columns that
                // have a Property, which leaves out the View and delete columns and the hidden
                // ConfigId. A dotted property such as "A.B" becomes "A.B as AB". A null OrderBy
                // becomes an empty string through the interpolation.
                await SCADAService.ExportDeviceConfigsToCSV(new Query
                {
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "DeviceName", "Location", "Ipaddress", "RegisterType", "DataType", "ParameterName", "Unit"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection
                        .Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property))
                        .Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "DeviceConfigs");
            }

            if (args == null || args.Value == "xlsx")
            {
                // Builds exactly the same query as the CSV branch and differs only in the export
                // call.
                await SCADAService.ExportDeviceConfigsToExcel(new Query
                {
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "DeviceName", "Location", "Ipaddress", "RegisterType", "DataType", "ParameterName", "Unit"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection
                        .Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property))
                        .Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "DeviceConfigs");
            }
        }

        /// <summary>
        /// Sequence numbers are fixed constants, each used once in the tree, because Blazor's
        /// diffing matches frames by these numbers. Renumbering or reusing one can make the diff
        /// patch the wrong elements. The layout is a title, a header row with the heading and
        /// tools, the search box and the grid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DeviceConfigs")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<RadzenRow>(5);
                page.AddAttribute(6, "AlignItems", AlignItems.Center);
                page.AddAttribute(7, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(8);
                    header.AddAttribute(9, "Size", 12);
                    header.AddAttribute(10, "SizeMD", 6);
                    header.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddAttribute(13, "Text", "Device manager");
                        titleColumn.AddAttribute(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(15, "TagName", TagName.H1);
                        titleColumn.AddAttribute(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<RadzenColumn>(17);
                    header.AddAttribute(18, "Size", 12);
                    header.AddAttribute(19, "SizeMD", 6);
                    header.AddAttribute(20, "ChildContent", (RenderFragment)(toolsColumn =>
                    {
                        toolsColumn.OpenComponent<RadzenStack>(21);
                        toolsColumn.AddAttribute(22, "Orientation", Orientation.Horizontal);
                        toolsColumn.AddAttribute(23, "AlignItems", AlignItems.Center);
                        toolsColumn.AddAttribute(24, "JustifyContent", JustifyContent.End);
                        toolsColumn.AddAttribute(25, "Gap", "0.5rem");
                        toolsColumn.AddAttribute(26, "ChildContent", (RenderFragment)(tools =>
                        {
                            // The split button passes the chosen item to ExportClick, where the
                            // "xlsx" and "csv" values set below select the format.
                            tools.OpenComponent<RadzenSplitButton>(27);
                            tools.AddAttribute(28, "Icon", "get_app");
                            tools.AddAttribute(29, "Text", "Export");
                            tools.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            tools.AddAttribute(31, "Variant", Variant.Flat);
                            tools.AddAttribute(32, "Shade", Shade.Lighter);
                            tools.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(34);
                                items.AddAttribute(35, "Text", "Excel");
                                items.AddAttribute(36, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddAttribute(38, "Text", "CSV");
                                items.AddAttribute(39, "Value", "csv");
                                items.CloseComponent();
                            }));
                            tools.CloseComponent();

                            tools.OpenComponent<RadzenButton>(40);
                            tools.AddAttribute(41, "Icon", "add_circle_outline");
                            tools.AddAttribute(42, "Text", "Add");
                            tools.AddAttribute(43, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            tools.AddAttribute(44, "Variant", Variant.Flat);
                            tools.CloseComponent();
                        }));
                        toolsColumn.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                page.CloseComponent();

                // Unbound to search, so the box only feeds Search through oninput. Nothing writes
                // search back into the box.
                page.OpenComponent<RadzenTextBox>(45);
                page.AddAttribute(46, "Placeholder", "Search ...");
                page.AddAttribute(47, "Style", "display: block; width: 100%; border-radius: 20px");
                page.AddAttribute(48, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                page.AddAttribute(49, "aria-label", "Search by all string columns");
                page.CloseComponent();

                page.OpenComponent<RadzenRow>(50);
                page.AddAttribute(51, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(52);
                    gridRow.AddAttribute(53, "SizeMD", 12);
                    gridRow.AddAttribute(54, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        // Data is read from deviceConfigs on each render, and RowDoubleClick opens
                        // the edit dialog for the clicked row.
                        gridColumn.OpenComponent<RadzenDataGrid<DeviceConfig>>(55);
                        gridColumn.AddAttribute(56, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(57, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(58, "AllowFiltering", true);
                        gridColumn.AddAttribute(59, "FilterMode", FilterMode.SimpleWithMenu);
                        gridColumn.AddAttribute(60, "AllowPaging", true);
                        gridColumn.AddAttribute(61, "AllowSorting", true);
                        gridColumn.AddAttribute(62, "ShowPagingSummary", true);
                        gridColumn.AddAttribute(63, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        gridColumn.AddAttribute(64, "Data", deviceConfigs);
                        gridColumn.AddAttribute(65, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<DeviceConfig>>(this, EditRow));
                        gridColumn.AddAttribute(66, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<DeviceConfig>>(67);
                            columns.AddAttribute(68, "Filterable", false);
                            columns.AddAttribute(69, "Sortable", false);
                            columns.AddAttribute(70, "Title", "View");
                            columns.AddAttribute(71, "Width", "110px");
                            columns.AddAttribute(72, "TextAlign", TextAlign.Center);
                            // The template receives the row as liveConfig, and the click closure
                            // captures that row so each button opens the dialog for its own
                            // record.
                            columns.AddAttribute(73, "Template", (RenderFragment<DeviceConfig>)(liveConfig => liveCell =>
                            {
                                liveCell.OpenComponent<RadzenButton>(74);
                                liveCell.AddAttribute(75, "Icon", "visibility");
                                liveCell.AddAttribute(76, "Text", "Live");
                                liveCell.AddAttribute(77, "Variant", Variant.Flat);
                                liveCell.AddAttribute(78, "Shade", Shade.Lighter);
                                liveCell.AddAttribute(79, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ViewLiveValue(args, liveConfig)));
                                // Stops the click from bubbling from the button to the row, so
                                // pressing Live acts only on the button and not on the row beneath
                                // it.
                                liveCell.AddEventStopPropagationAttribute(80, "onclick", true);
                                liveCell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            // Each AddColumn call uses four sequence numbers, from sequence to
                            // sequence+3, which is why the starting values step by 4. ConfigId is
                            // the only column hidden, and because of that it is also left out of
                            // exports.
                            AddColumn(columns, 81, "ConfigId", "Config Id", false);
                            AddColumn(columns, 85, "DeviceName", "Device Name", true);
                            AddColumn(columns, 89, "Location", "Location", true);
                            AddColumn(columns, 93, "Ipaddress", "Ipaddress", true);
                            AddColumn(columns, 97, "Port", "Port", true);
                            AddColumn(columns, 101, "SlaveId", "Slave Id", true);
                            AddColumn(columns, 105, "RegisterAddress", "Register Address", true);
                            AddColumn(columns, 109, "RegisterType", "Register Type", true);
                            AddColumn(columns, 113, "DataType", "Data Type", true);
                            AddColumn(columns, 117, "ScaleFactor", "Scale Factor", true);
                            AddColumn(columns, 121, "ParameterName", "Parameter Name", true);
                            AddColumn(columns, 125, "Unit", "Unit", true);
                            AddColumn(columns, 129, "RangeMin", "Range Min", true);
                            AddColumn(columns, 133, "RangeMax", "Range Max", true);
                            AddColumn(columns, 137, "LowAlarm", "Low Alarm", true);
                            AddColumn(columns, 141, "HighAlarm", "High Alarm", true);
                            AddColumn(columns, 145, "IsActive", "Is Active", true);
                            AddColumn(columns, 149, "CreatedAt", "Created At", true);

                            // Starts at 153, the first number after the last AddColumn block (149
                            // to 152), so no sequence number is reused.
                            columns.OpenComponent<RadzenDataGridColumn<DeviceConfig>>(153);
                            columns.AddAttribute(154, "Filterable", false);
                            columns.AddAttribute(155, "Sortable", false);
                            columns.AddAttribute(156, "Width", "70px");
                            columns.AddAttribute(157, "TextAlign", TextAlign.Center);
                            // As with Live, the row is captured per cell so each delete button
                            // acts on its own record.
                            columns.AddAttribute(158, "Template", (RenderFragment<DeviceConfig>)(deviceConfig => deleteCell =>
                            {
                                deleteCell.OpenComponent<RadzenButton>(159);
                                deleteCell.AddAttribute(160, "ButtonStyle", ButtonStyle.Danger);
                                deleteCell.AddAttribute(161, "Icon", "delete");
                                deleteCell.AddAttribute(162, "Size", ButtonSize.Medium);
                                deleteCell.AddAttribute(163, "Shade", Shade.Lighter);
                                deleteCell.AddAttribute(164, "Variant", Variant.Flat);
                                deleteCell.AddAttribute(165, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, deviceConfig)));
                                // Keeps the delete click from bubbling up to the row.
                                deleteCell.AddEventStopPropagationAttribute(166, "onclick", true);
                                deleteCell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Reassigns grid0 whenever the grid instance is rendered, and it is the
                        // only place where grid0 is set.
                        gridColumn.AddComponentReferenceCapture(167, component => grid0 = (RadzenDataGrid<DeviceConfig>)component);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Fills sequence to sequence+3, so callers must leave a gap of at least four before the
        /// next number. Visible is set only when false, and a visible column keeps the grid's
        /// default instead of an explicit attribute.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string property, string title, bool visible)
        {
            columns.OpenComponent<RadzenDataGridColumn<DeviceConfig>>(sequence);
            columns.AddAttribute(sequence + 1, "Property", property);
            columns.AddAttribute(sequence + 2, "Title", title);
            if (!visible)
            {
                columns.AddAttribute(sequence + 3, "Visible", false);
            }
            columns.CloseComponent();
        }
    }
}
