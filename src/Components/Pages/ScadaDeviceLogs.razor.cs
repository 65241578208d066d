/*
 * Shows a searchable, sortable, paged grid of device log records, with buttons to add, edit,
 * delete and export them. The page is built in code: BuildRenderTree draws a header, a search box
 * and a grid, and wires their events to the handler methods. The search text is kept in a field
 * and used in two places: the data query that fills the grid, and the filter the exports send to
 * SCADAService. After the add, edit and delete dialogs, the handlers reload the grid through the
 * grid0 reference, which is captured when the grid renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.EntityFrameworkCore;
using Radzen;
using Radzen.Blazor;

using SCADAWEB;
using SCADAWEB.Models.SCADA;
using SCADAWEB.Components.Pages;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Only authenticated users can open this page, which is reached at the route below and shown
    /// inside MainLayout.
    /// </summary>
    [Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(SCADAWEB.Components.Layout.MainLayout))]
    [Route("/scada-device-logs")]
    public class ScadaDeviceLogs : ComponentBase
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
        /// Data service behind the page: it loads, deletes and exports the log records.
        /// </summary>
        [Inject]
        public SCADAService SCADAService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Current search text. It starts empty, so the first load is not narrowed by a search
        /// term, and ExportClick reuses it so exports match the search.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs on each input event from the search box and replaces the grid's data with the
        /// records whose DeviceName or Location contains the typed text.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string rather than null.
            search = $"{args.Value}";

            // Goes back to the first page, so a narrower result does not leave the grid on a page
            // past its end.
            await grid0.GoToPage(0);

            // A dynamic LINQ filter in which @0 is bound to the first FilterParameters entry, so
            // the text goes in as a parameter and is not spliced into the expression. For example,
            // searching "pump" keeps rows where either column contains "pump".
            scadaDeviceLogs = await SCADAService.GetScadaDeviceLogs(new Query { Filter = $@"i => i.DeviceName.Contains(@0) || i.Location.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Records bound to the grid's Data attribute. Only OnInitializedAsync and Search assign
        /// it.
        /// </summary>
        protected IEnumerable<SCADAWEB.Models.SCADA.ScadaDeviceLog> scadaDeviceLogs;

        /// <summary>
        /// Assigned by the component reference capture in RenderGrid. It is used to page, reload
        /// and read the grid's current filter, sort and columns.
        /// </summary>
        protected RadzenDataGrid<SCADAWEB.Models.SCADA.ScadaDeviceLog> grid0;
        /// <summary>
        /// Uses the same query as Search with the empty starting text, so the first render lists
        /// the records without a search term.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            scadaDeviceLogs = await SCADAService.GetScadaDeviceLogs(new Query { Filter = $@"i => i.DeviceName.Contains(@0) || i.Location.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Waits until the add dialog closes, however it was closed, and then reloads the grid.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddScadaDeviceLog>("Add ScadaDeviceLog", null);
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<ScadaDeviceLog> args)
        {
            // Passes the double-clicked row's LogId to the edit dialog as a parameter named LogId.
            await DialogService.OpenAsync<EditScadaDeviceLog>("Edit ScadaDeviceLog", new Dictionary<string, object> { {"LogId", args.Data.LogId} });
            await grid0.Reload();
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, ScadaDeviceLog scadaDeviceLog)
        {
            try
            {
                // Confirm returns a nullable bool, so comparing with true also treats a dismissed
                // dialog (null) as a no.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await SCADAService.DeleteScadaDeviceLog(scadaDeviceLog.LogId);
                    // The grid is reloaded only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new Radzen.NotificationMessage { Severity = Radzen.NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete ScadaDeviceLog" });
            }
        }

        /// <summary>
        /// Handles the Export split button. Its items send "xlsx" or "csv", and clicking the main
        /// part of the button sends null, which exports to Excel.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // The export repeats the grid's current filter, the search text and the sort, so
                // the file holds what the user is viewing across all pages, not only the visible page.
                await SCADAService.ExportScadaDeviceLogsToCSV(new Query
                { 
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "DeviceName", "Location"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ScadaDeviceLogs");
            }

            // This check is separate from the CSV one, so a null argument or "xlsx" exports to
            // Excel with the same query as the CSV export.
            if (args == null || args.Value == "xlsx")
            {
                await SCADAService.ExportScadaDeviceLogsToExcel(new Query
                { 
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "DeviceName", "Location"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ScadaDeviceLogs");
            }
        }

        /// <summary>
        /// Draws the page title, then a stack that holds the header, the search box and the grid in
        /// that order. Sequence numbers count from zero again inside each nested fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "ScadaDeviceLogs")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                RenderHeader(stack);
                RenderSearchBox(stack);
                RenderGrid(stack);
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "AlignItems", AlignItems.Center);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(0);
                // A width of 12 on small screens and 6 from medium up puts the title and the
                // buttons side by side on wider screens.
                row.AddAttribute(1, "Size", (int?)12);
                row.AddAttribute(2, "SizeMD", (int?)6);
                row.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(0);
                    column.AddAttribute(1, "Text", "Device Log");
                    column.AddAttribute(2, "TextStyle", TextStyle.H5);
                    column.AddAttribute(3, "TagName", TagName.H1);
                    column.AddAttribute(4, "Style", "margin: 0");
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(4);
                row.AddAttribute(5, "Size", (int?)12);
                row.AddAttribute(6, "SizeMD", (int?)6);
                row.AddAttribute(7, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenStack>(0);
                    column.AddAttribute(1, "Orientation", Orientation.Horizontal);
                    column.AddAttribute(2, "AlignItems", AlignItems.Center);
                    column.AddAttribute(3, "JustifyContent", JustifyContent.End);
                    column.AddAttribute(4, "Gap", "0.5rem");
                    column.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenSplitButton>(0);
                        buttons.AddAttribute(1, "Icon", "get_app");
                        buttons.AddAttribute(2, "Text", "Export");
                        // Every click on the split button goes to ExportClick, which picks the
                        // format from the item's Value.
                        buttons.AddAttribute(3, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                        buttons.AddAttribute(4, "Variant", Variant.Flat);
                        buttons.AddAttribute(5, "Shade", Shade.Default);
                        buttons.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                        {
                            items.OpenComponent<RadzenSplitButtonItem>(0);
                            items.AddAttribute(1, "Text", "Excel");
                            // These Value strings must match the strings that ExportClick compares
                            // against.
                            items.AddAttribute(2, "Value", "xlsx");
                            items.CloseComponent();

                            items.OpenComponent<RadzenSplitButtonItem>(3);
                            items.AddAttribute(4, "Text", "CSV");
                            items.AddAttribute(5, "Value", "csv");
                            items.CloseComponent();
                        }));
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(7);
                        buttons.AddAttribute(8, "Icon", "add_circle_outline");
                        buttons.AddAttribute(9, "Text", "Add");
                        buttons.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                        buttons.AddAttribute(11, "Variant", Variant.Flat);
                        buttons.CloseComponent();
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderSearchBox(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Placeholder", "Search ...");
            builder.AddAttribute(2, "Style", "display: block; width: 100%; border-radius: 20px");
            // Bound to oninput rather than change, so Search runs on every keystroke.
            builder.AddAttribute(3, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
            builder.AddAttribute(4, "aria-label", "Search by all string columns");
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws the data grid with filtering, sorting and paging turned on, five bound columns,
        /// and a delete button column. A double-click on a row opens the edit dialog.
        /// </summary>
        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(0);
                row.AddAttribute(1, "SizeMD", (int?)12);
                row.AddAttribute(2, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenDataGrid<ScadaDeviceLog>>(0);
                    column.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                    column.AddAttribute(2, "ColumnWidth", "200px");
                    column.AddAttribute(3, "AllowFiltering", true);
                    column.AddAttribute(4, "FilterMode", FilterMode.SimpleWithMenu);
                    column.AddAttribute(5, "AllowPaging", true);
                    column.AddAttribute(6, "AllowSorting", true);
                    column.AddAttribute(7, "ShowPagingSummary", true);
                    column.AddAttribute(8, "PageSizeOptions", (IEnumerable<int>)new int[] { 5, 10, 20, 30 });
                    // Uses the current scadaDeviceLogs, so a new render after Search shows the new
                    // result set.
                    column.AddAttribute(9, "Data", scadaDeviceLogs);
                    column.AddAttribute(10, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ScadaDeviceLog>>(this, EditRow));
                    column.AddAttribute(11, "Columns", (RenderFragment)(columns =>
                    {
                        AddDataColumn(columns, "LogId", "Log Id");
                        AddDataColumn(columns, "DeviceName", "Device Name");
                        AddDataColumn(columns, "Location", "Location");
                        AddDataColumn(columns, "Value", "Value");
                        AddDataColumn(columns, "LoggedAt", "Logged At");

                        columns.OpenComponent<RadzenDataGridColumn<ScadaDeviceLog>>(3);
                        columns.AddAttribute(4, "Filterable", false);
                        columns.AddAttribute(5, "Sortable", false);
                        columns.AddAttribute(6, "Width", "70px");
                        columns.AddAttribute(7, "TextAlign", TextAlign.Center);
                        // Builds the cell content for each row. The closure captures that row's
                        // record, so its delete button removes the right record.
                        columns.AddAttribute(8, "Template", (RenderFragment<ScadaDeviceLog>)(scadaDeviceLog => button =>
                        {
                            button.OpenComponent<RadzenButton>(0);
                            button.AddAttribute(1, "ButtonStyle", ButtonStyle.Danger);
                            button.AddAttribute(2, "Icon", "delete");
                            button.AddAttribute(3, "Size", ButtonSize.Medium);
                            button.AddAttribute(4, "Shade", Shade.Default);
                            button.AddAttribute(5, "Variant", Variant.Flat);
                            button.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, scadaDeviceLog)));
                            // Stops the button's click from reaching the row underneath, so only
                            // the delete handler reacts to it.
                            button.AddEventStopPropagationAttribute(7, "onclick", true);
                            button.CloseComponent();
                        }));
                        columns.CloseComponent();
                    }));
                    // Stores the rendered grid in grid0 so the handlers can work with it later.
                    column.AddComponentReferenceCapture(12, value => grid0 = (RadzenDataGrid<ScadaDeviceLog>)value);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one column bound by property name to a ScadaDeviceLog member, which also gives the
        /// column its Property value for the export's Select list.
        /// </summary>
        private static void AddDataColumn(RenderTreeBuilder builder, string property, string title)
        {
            builder.OpenComponent<RadzenDataGridColumn<ScadaDeviceLog>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            builder.CloseComponent();
        }
    }
}
