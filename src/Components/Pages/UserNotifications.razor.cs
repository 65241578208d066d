/*
 * A Blazor page for the Admin and Engineer roles that lists user notification records in a Radzen
 * data grid, with search, add, edit, delete and CSV or Excel export. OnInitializedAsync loads the
 * first list with an empty search string. The search box's oninput handler then reloads it,
 * filtered across six string columns. Add and edit open dialog components and reload the grid once
 * the dialog closes, and delete asks for confirmation before calling the service. The grid
 * instance is captured into grid0 during rendering, so every handler that touches grid0 expects
 * the grid to have rendered at least once.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Models.UserNotifications;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// The comma-separated Roles value admits a user who is in either role.
    /// </summary>
    [Authorize(Roles = "Admin,Engineer")]
    [Microsoft.AspNetCore.Components.Layout(typeof(SCADAWEB.Components.Layout.MainLayout))]
    [Route("/user-notifications")]
    public class UserNotifications : ComponentBase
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
        public UserNotificationsService UserNotificationsService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Bound to the grid's Data parameter on each render. It stays null until
        /// OnInitializedAsync finishes, so the first render may hand the grid no data.
        /// </summary>
        protected IEnumerable<SCADAWEB.Models.UserNotifications.UserNotification> userNotifications;

        /// <summary>
        /// Set only by the reference capture at the end of BuildRenderTree, so it is null before
        /// the first render completes.
        /// </summary>
        protected RadzenDataGrid<SCADAWEB.Models.UserNotifications.UserNotification> grid0;
        /// <summary>
        /// Starts empty, so the first load filters with Contains("") on each of the six columns.
        /// </summary>
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string instead of storing
            // null.
            search = $"{args.Value}";
            // Resets the page index first, so the new, possibly shorter result set is not shown at
            // a page number that no longer exists.
            await grid0.GoToPage(0, false);

            // The new collection reaches the grid on the next render, because BuildRenderTree
            // passes userNotifications as Data each time.
            userNotifications = await UserNotificationsService.GetUserNotifications(new Query 
            {
               Filter = $@"i => i.EmpId.Contains(@0) || i.EmpName.Contains(@0) || i.MobilePhone.Contains(@0) || i.Email.Contains(@0) || i.UserRole.Contains(@0) || i.Department.Contains(@0)", FilterParameters = new object[] { search },
            });
         
        }
        /// <summary>
        /// Runs the same query as Search with the initial empty search value, so both paths share
        /// one filter shape.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            userNotifications = await UserNotificationsService.GetUserNotifications(new Query { Filter = $@"i => i.EmpId.Contains(@0) || i.EmpName.Contains(@0) || i.MobilePhone.Contains(@0) || i.Email.Contains(@0) || i.UserRole.Contains(@0) || i.Department.Contains(@0)", FilterParameters = new object[] { search } });
        }


        /// <summary>
        /// Waits for the dialog to close and then reloads the grid, whether the dialog saved a
        /// record or was dismissed.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // Passes no parameters, so the add dialog opens with nothing prefilled from this page.
            await DialogService.OpenAsync<AddUserNotification>("Add UserNotification", null, new DialogOptions() { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Wired to the grid's RowDoubleClick, so double-clicking any row opens that record for
        /// editing.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<SCADAWEB.Models.UserNotifications.UserNotification> args)
        {
            // Passes only the Id, so the edit dialog loads the record itself. The grid reloads
            // after the dialog closes.
            await DialogService.OpenAsync<EditUserNotification>("Edit UserNotification", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions() { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Deletes one row after confirmation. The row comes from the closure in the grid's action
        /// column template.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, SCADAWEB.Models.UserNotifications.UserNotification userNotification)
        {
            // A failure in either the confirm dialog or the delete call ends in the same error
            // notification and leaves the grid as it was.
            try
            {
                var result = await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm");
                // Confirm returns a nullable bool. Only an explicit true goes ahead, so a
                // dismissed dialog (null) or a No (false) leaves the record alone.
                if (result == true)
                {
                    var deleteResult = await UserNotificationsService.DeleteUserNotification(userNotification.Id);

                    // A null delete result skips the reload and shows no message, so the grid
                    // keeps showing the row.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete UserNotification"
                });
            }
        }

        /// <summary>
        /// Handles the Export split button. A click on one of its items passes that item, whose
        /// Value is "xlsx" or "csv". A click on the main part passes null, which falls to the Excel
        /// branch below. Both branches build the same Query from the grid's current state, so the
        /// exported rows match what the user has filtered and sorted.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // The null-conditional access lets a null args reach the Excel check instead of
            // throwing here.
            if (args?.Value == "csv")
            {
                // Filter merges the grid's own column filter with the search text over the six
                // searched columns, and OrderBy copies the grid's current sort. Select lists only
                // visible columns that have a Property. With the columns below, that gives
                // "EmpName,MobilePhone,Email,UserRole,Department,CreatedAt": the hidden Id and
                // EmpId and the property-less delete column are left out. A dotted path such as
                // "A.B" would become "A.B as AB".
                await UserNotificationsService.ExportUserNotificationsToCSV(new Query
                {
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "EmpId", "EmpName", "MobilePhone", "Email", "UserRole", "Department"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "UserNotifications");
            }

            // Catches both a main-button click (null args) and the Excel item. The two values
            // cannot match at once, so only one export runs per click.
            if (args == null || args.Value == "xlsx")
            {
                await UserNotificationsService.ExportUserNotificationsToExcel(new Query
                {
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "EmpId", "EmpName", "MobilePhone", "Email", "UserRole", "Department"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "UserNotifications");
            }
        }

        /// <summary>
        /// Builds the page by hand with RenderTreeBuilder. Each sequence number is a fixed literal
        /// used when diffing renders, so edits must keep the numbers unique and in ascending source
        /// order rather than computing them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser tab title separately from the visible heading below.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "UserNotifications")));
            builder.CloseComponent();

            // The outer stack holds three parts in order: a header row, the search box and the
            // grid row.
            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddComponentParameter(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    // Each header column fills the full width on small screens (Size 12) and half
                    // the width from the md breakpoint (SizeMD 6), so the title and the buttons
                    // sit side by side there.
                    headerRow.OpenComponent<RadzenColumn>(8);
                    headerRow.AddComponentParameter(9, "Size", (int?)12);
                    headerRow.AddComponentParameter(10, "SizeMD", (int?)6);
                    headerRow.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddComponentParameter(13, "Text", "Notifications Settings");
                        titleColumn.AddComponentParameter(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddComponentParameter(15, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(17);
                    headerRow.AddComponentParameter(18, "Size", (int?)12);
                    headerRow.AddComponentParameter(19, "SizeMD", (int?)6);
                    headerRow.AddAttribute(20, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        // JustifyContent.End pushes the Export and Add buttons to the right edge
                        // of their half of the header.
                        buttonColumn.OpenComponent<RadzenStack>(21);
                        buttonColumn.AddComponentParameter(22, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(23, "AlignItems", AlignItems.Center);
                        buttonColumn.AddComponentParameter(24, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(25, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(27);
                            buttons.AddComponentParameter(28, "Icon", "get_app");
                            buttons.AddComponentParameter(29, "Text", "Export");
                            // Creating the callback with this as receiver makes the component
                            // re-render after ExportClick completes.
                            buttons.AddComponentParameter(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddComponentParameter(31, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                            {
                                // These Value strings are the ones ExportClick compares against.
                                // Changing one here without changing it there drops that export
                                // path.
                                items.OpenComponent<RadzenSplitButtonItem>(34);
                                items.AddComponentParameter(35, "Text", "Excel");
                                items.AddComponentParameter(36, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddComponentParameter(38, "Text", "CSV");
                                items.AddComponentParameter(39, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(40);
                            buttons.AddComponentParameter(41, "Icon", "add_circle_outline");
                            buttons.AddComponentParameter(42, "Text", "Add");
                            buttons.AddComponentParameter(43, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddComponentParameter(44, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                // oninput fires on each keystroke, so every change runs Search and issues a new
                // query.
                stack.OpenComponent<RadzenTextBox>(45);
                stack.AddComponentParameter(46, "Placeholder", "Search ...");
                stack.AddComponentParameter(47, "Style", "display: block; width: 100%; border-radius: 20px");
                stack.AddComponentParameter(48, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddComponentParameter(49, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(50);
                stack.AddAttribute(51, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(52);
                    gridRow.AddComponentParameter(53, "SizeMD", (int?)12);
                    gridRow.AddAttribute(54, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        // Filtering, sorting and paging are all enabled. ExportClick reads their
                        // current state back through grid0.Query.
                        gridColumn.OpenComponent<RadzenDataGrid<SCADAWEB.Models.UserNotifications.UserNotification>>(55);
                        gridColumn.AddComponentParameter(56, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddComponentParameter(57, "ColumnWidth", "200px");
                        gridColumn.AddComponentParameter(58, "AllowFiltering", true);
                        gridColumn.AddComponentParameter(59, "AllowPaging", true);
                        gridColumn.AddComponentParameter(60, "AllowSorting", true);
                        gridColumn.AddComponentParameter(61, "ShowPagingSummary", true);
                        // Gives the user these four choices for rows per page.
                        gridColumn.AddComponentParameter(62, "PageSizeOptions", (IEnumerable<int>)new int[] { 5, 10, 20, 30 });
                        // Re-read on every render, which is how the collections assigned in Search
                        // and OnInitializedAsync reach the grid.
                        gridColumn.AddComponentParameter(63, "Data", userNotifications);
                        gridColumn.AddComponentParameter(64, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<SCADAWEB.Models.UserNotifications.UserNotification>>(this, EditRow));
                        gridColumn.AddAttribute(65, "Columns", (RenderFragment)(columns =>
                        {
                            // Id and EmpId are hidden. EmpId still takes part in the text search
                            // filter, but neither column appears in exports, because Select keeps
                            // only visible columns.
                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(66);
                            columns.AddComponentParameter(67, "Property", "Id");
                            columns.AddComponentParameter(68, "Title", "Id");
                            columns.AddComponentParameter(69, "Visible", false);
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(70);
                            columns.AddComponentParameter(71, "Property", "EmpId");
                            columns.AddComponentParameter(72, "Title", "Emp Id");
                            columns.AddComponentParameter(73, "Visible", false);
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(74);
                            columns.AddComponentParameter(75, "Property", "EmpName");
                            columns.AddComponentParameter(76, "Title", "Emp Name");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(77);
                            columns.AddComponentParameter(78, "Property", "MobilePhone");
                            columns.AddComponentParameter(79, "Title", "Mobile Phone");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(80);
                            columns.AddComponentParameter(81, "Property", "Email");
                            columns.AddComponentParameter(82, "Title", "Email");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(83);
                            columns.AddComponentParameter(84, "Property", "UserRole");
                            columns.AddComponentParameter(85, "Title", "User Role");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(86);
                            columns.AddComponentParameter(87, "Property", "Department");
                            columns.AddComponentParameter(88, "Title", "Department");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(89);
                            columns.AddComponentParameter(90, "Property", "CreatedAt");
                            columns.AddComponentParameter(91, "Title", "Created At");
                            columns.CloseComponent();

                            // This action column has no Property. Sorting and filtering are off
                            // for it, and ExportClick's Select leaves it out.
                            columns.OpenComponent<RadzenDataGridColumn<SCADAWEB.Models.UserNotifications.UserNotification>>(92);
                            columns.AddComponentParameter(93, "Filterable", false);
                            columns.AddComponentParameter(94, "Sortable", false);
                            columns.AddComponentParameter(95, "Width", "70px");
                            columns.AddComponentParameter(96, "TextAlign", TextAlign.Center);
                            // The template closure captures the row's own item, so each delete
                            // button targets its own record.
                            columns.AddAttribute(97, "Template", (RenderFragment<SCADAWEB.Models.UserNotifications.UserNotification>)(userNotification => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(98);
                                cell.AddComponentParameter(99, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddComponentParameter(100, "Icon", "delete");
                                cell.AddComponentParameter(101, "Size", ButtonSize.Medium);
                                cell.AddComponentParameter(102, "Shade", Shade.Lighter);
                                cell.AddComponentParameter(103, "Variant", Variant.Flat);
                                cell.AddComponentParameter(104, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, userNotification)));
                                // Stops the click from bubbling up to the grid row, so pressing
                                // delete does not also act as a click on that row.
                                cell.AddEventStopPropagationAttribute(105, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the grid instance once it is rendered. Search, the dialogs,
                        // delete and export all call into grid0 and depend on this capture.
                        gridColumn.AddComponentReferenceCapture(106, value => grid0 = (RadzenDataGrid<SCADAWEB.Models.UserNotifications.UserNotification>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
