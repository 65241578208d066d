/*
 * A code-built Blazor page for users in the Admin or Engineer roles that lists port settings
 * records in a Radzen data grid, with search, export, add, edit, delete and per-row test SMS and
 * test call actions. OnInitializedAsync and Search load records through SCADASettingsService into
 * portSettings, which BuildRenderTree hands to the grid as its Data. The grid's reference is
 * captured into grid0, which the handlers use to change page, reload, and read the current filter
 * and sort order for export. The search text lives in the search field, shared by loading,
 * searching and exporting. Add and edit open dialogs and reload the grid when they close; delete
 * asks for confirmation first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Components.Pages
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Radzen;
    using Radzen.Blazor;
    using SCADAWEB.Components.Layout;
    using SCADAWEB.Models.SCADASettings;
    using SCADAWEB.Services;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// The page is served at /port-settings inside MainLayout. Its markup is produced in
    /// BuildRenderTree rather than from a template, so the sequence numbers passed to the builder
    /// calls must stay fixed for each call site.
    /// </summary>
    [Authorize(Roles = "Admin,Engineer")]
    [Layout(typeof(MainLayout))]
    [Route("/port-settings")]
    public class PortSettings : ComponentBase
    {
        protected override async Task OnInitializedAsync()
        {
            portSettings = await SCADASettingsService.GetPortSettings(new Query
            {
                Filter = $@"i => i.Sim7600ComPort.Contains(@0) || i.TestMobileNumber.Contains(@0)",
                FilterParameters = new object[] { search }
            });
        }

        protected async Task Search(ChangeEventArgs args)
        {
            // String interpolation turns a null args.Value into an empty string rather than
            // throwing.
            search = $"{args.Value}";

            // Moving to the first page before the new result arrives keeps the grid from staying
            // on a page index that a smaller filtered result may no longer have.
            await grid0.GoToPage(0);

            // Same query as the initial load, now with the typed text. Assigning portSettings is
            // enough: Blazor re-renders after an EventCallback handler finishes, and the grid
            // receives the new sequence as Data.
            portSettings = await SCADASettingsService.GetPortSettings(new Query
            {
                Filter = $@"i => i.Sim7600ComPort.Contains(@0) || i.TestMobileNumber.Contains(@0)",
                FilterParameters = new object[] { search }
            });
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // OpenAsync completes only when the dialog closes. No parameters are passed, and the
            // dialog's result is ignored.
            await DialogService.OpenAsync<AddPortSetting>("Add PortSetting", null, new DialogOptions
            {
                Resizable = false,
                Draggable = false
            });

            // Because the dialog result is not checked, the reload runs whether the dialog saved a
            // record or was cancelled.
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<PortSetting> args)
        {
            // Only the Id is passed; the edit dialog loads the record itself. As on the add path,
            // the grid is reloaded after this dialog closes.
            await DialogService.OpenAsync<EditPortSetting>("Edit PortSetting", new Dictionary<string, object>
            {
                { "Id", args.Data.Id }
            }, new DialogOptions
            {
                Resizable = false,
                Draggable = false
            });
            await grid0.Reload();
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, PortSetting portSetting)
        {
            try
            {
                // Confirm returns a nullable bool. Comparing with true makes a dismissed dialog
                // (null) behave the same as a No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm") == true)
                {
                    var deleteResult = await SCADASettingsService.DeletePortSetting(id: portSetting.Id);

                    // The grid is reloaded only for a non-null result. A null result leaves the
                    // grid unchanged and shows no message.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                // An exception from the confirmation, the delete or the reload all end here. They
                // show this fixed message, and the exception's details are dropped.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete PortSetting"
                });
            }
        }

        /// <summary>
        /// A click on a menu item passes that item, whose Value is "xlsx" or "csv". A click on the
        /// split button's main part passes null, which the second branch treats as Excel. The two
        /// checks are separate ifs, but each Value matches only one of them.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // The export query mirrors the grid's current state. ExportFilter receives the
                // grid's column filter, the search text and the two property names the page's
                // search covers. Select lists only visible columns that have a Property, so
                // template columns and hidden ones such as Id are left out. A nested property is
                // aliased with its dots removed, e.g. "Port.Name" becomes "Port.Name as PortName".
                // With the declared columns that means "Sim7600ComPort,BaudRate".
                await SCADASettingsService.ExportPortSettingsToCSV(new Query
                {
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "Sim7600ComPort", "TestMobileNumber"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "PortSettings");
            }

            // Reached for the Excel menu item and for a click on the main button, when args is
            // null.
            if (args == null || args.Value == "xlsx")
            {
                // Built the same way as the CSV query; only the service method differs.
                await SCADASettingsService.ExportPortSettingsToExcel(new Query
                {
                    Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "Sim7600ComPort", "TestMobileNumber"),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "PortSettings");
            }
        }

        // Test SMS button
        protected async Task TestSMS(PortSetting portSetting)
        {
            try
            {
                // The number is read from the row's record as stored. The success notice appears
                // only if SendSmsAsync completes without throwing, and it stays for 3000 ms.
                await Sim7600Service.SendSmsAsync(portSetting.TestMobileNumber, "SCADA TEST SMS");
                NotificationService.Notify(NotificationSeverity.Success, "Success", $"Test SMS sent to {portSetting.TestMobileNumber}", 3000);
            }
            catch (System.Exception ex)
            {
                // The exception's own message is shown to the user.
                NotificationService.Notify(NotificationSeverity.Error, "Error", ex.Message, 3000);
            }
        }

        // Test Call button
        protected async Task TestCall(PortSetting portSetting)
        {
            try
            {
                // Same flow as TestSMS. The success notice reports that the call was started, not
                // that it was answered.
                await Sim7600Service.MakeCallAsync(portSetting.TestMobileNumber);
                NotificationService.Notify(NotificationSeverity.Success, "Success", $"Calling {portSetting.TestMobileNumber}", 3000);
            }
            catch (System.Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Error", ex.Message, 3000);
            }
        }

        /// <summary>
        /// Emits the page title, then one RadzenStack whose content is produced by RenderHeader and
        /// RenderGridRow.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "PortSettings")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                // Order inside the stack sets the layout: the title and button row, then the
                // search box (both from RenderHeader), then the grid row.
                RenderHeader(stack);
                RenderGridRow(stack);
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder stack)
        {
            stack.OpenComponent<RadzenRow>(6);
            stack.AddComponentParameter(7, "AlignItems", AlignItems.Center);
            stack.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(9);
                // Size 12 gives full width on small screens, and SizeMD 6 gives half width from
                // the md breakpoint up. The title and the buttons therefore stack on narrow
                // screens and sit side by side on wider ones.
                row.AddComponentParameter(10, "Size", (int?)12);
                row.AddComponentParameter(11, "SizeMD", (int?)6);
                row.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(13);
                    column.AddComponentParameter(14, "Text", "Port Settings");
                    column.AddComponentParameter(15, "TextStyle", TextStyle.H5);
                    column.AddComponentParameter(16, "TagName", TagName.H1);
                    column.AddComponentParameter(17, "Style", "margin: 0");
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(19);
                row.AddComponentParameter(20, "Size", (int?)12);
                row.AddComponentParameter(21, "SizeMD", (int?)6);
                row.AddAttribute(22, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenStack>(23);
                    column.AddComponentParameter(24, "Orientation", Orientation.Horizontal);
                    column.AddComponentParameter(25, "AlignItems", AlignItems.Center);
                    column.AddComponentParameter(26, "JustifyContent", JustifyContent.End);
                    column.AddComponentParameter(27, "Gap", "0.5rem");
                    column.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                    {
                        // Numbering restarts at 0 here because this fragment is rendered by the
                        // stack into its own frame list. These numbers only need to increase
                        // within this fragment.
                        buttons.OpenComponent<RadzenSplitButton>(0);
                        buttons.AddComponentParameter(1, "Icon", "get_app");
                        buttons.AddComponentParameter(2, "Text", "Export");
                        // The handler receives the clicked RadzenSplitButtonItem, or null when the
                        // main part of the button is clicked.
                        buttons.AddComponentParameter(3, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                        buttons.AddComponentParameter(4, "Variant", Variant.Flat);
                        buttons.AddComponentParameter(5, "Shade", Shade.Lighter);
                        buttons.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                        {
                            items.OpenComponent<RadzenSplitButtonItem>(0);
                            items.AddComponentParameter(1, "Text", "Excel");
                            // "xlsx" and "csv" are the exact strings ExportClick compares against,
                            // so changing one requires changing the other.
                            items.AddComponentParameter(2, "Value", "xlsx");
                            items.CloseComponent();

                            items.OpenComponent<RadzenSplitButtonItem>(3);
                            items.AddComponentParameter(4, "Text", "CSV");
                            items.AddComponentParameter(5, "Value", "csv");
                            items.CloseComponent();
                        }));
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(7);
                        buttons.AddComponentParameter(8, "Icon", "add_circle_outline");
                        buttons.AddComponentParameter(9, "Text", "Add");
                        buttons.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                        buttons.AddComponentParameter(11, "Variant", Variant.Flat);
                        buttons.CloseComponent();
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            stack.CloseComponent();

            // Sequence numbers continue from 122, above every number used earlier in this builder.
            // Search is bound to the input event, so it runs and queries the service on each
            // keystroke.
            stack.OpenComponent<RadzenTextBox>(122);
            stack.AddComponentParameter(123, "Placeholder", "Search ...");
            stack.AddComponentParameter(124, "Style", "display: block; width: 100%; border-radius: 20px");
            stack.AddAttribute(125, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
            stack.AddAttribute(126, "aria-label", "Search by all string columns");
            stack.CloseComponent();
        }

        private void RenderGridRow(RenderTreeBuilder stack)
        {
            stack.OpenComponent<RadzenRow>(29);
            stack.AddAttribute(30, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(31);
                row.AddComponentParameter(32, "SizeMD", (int?)12);
                row.AddAttribute(33, "ChildContent", (RenderFragment)(column =>
                {
                    // The grid is given a plain data sequence with no load callback. It therefore
                    // filters, sorts and pages that sequence itself, and it only sees new records
                    // when portSettings is replaced.
                    column.OpenComponent<RadzenDataGrid<PortSetting>>(34);
                    column.AddComponentParameter(35, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                    column.AddComponentParameter(36, "ColumnWidth", "200px");
                    column.AddComponentParameter(37, "AllowFiltering", true);
                    column.AddComponentParameter(38, "AllowPaging", true);
                    column.AddComponentParameter(39, "AllowSorting", true);
                    column.AddComponentParameter(40, "ShowPagingSummary", true);
                    column.AddComponentParameter(41, "PageSizeOptions", (IEnumerable<int>)new int[] { 5, 10, 20, 30 });
                    // portSettings is null on the first render if loading has not finished yet.
                    // The grid gets the loaded data on the render that follows OnInitializedAsync.
                    column.AddComponentParameter(42, "Data", portSettings);
                    // A double-click on a row opens the edit dialog for that row.
                    column.AddComponentParameter(43, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<PortSetting>>(this, EditRow));
                    column.AddAttribute(44, "Columns", (RenderFragment)RenderColumns);
                    // grid0 is assigned only once the grid has rendered. Every handler that
                    // touches grid0 therefore depends on being triggered after the first render.
                    column.AddComponentReferenceCapture(121, value => grid0 = (RadzenDataGrid<PortSetting>)value);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            stack.CloseComponent();
        }

        private void RenderColumns(RenderTreeBuilder columns)
        {
            // Columns marked Visible false (Id, SmsEnabled, CallEnabled, TestMobileNumber,
            // ModifiedOn) are hidden. GetVisible then drops them from exports. TestMobileNumber is
            // still matched by the search even while its column is hidden.
            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(45);
            columns.AddComponentParameter(46, "Property", "Id");
            columns.AddComponentParameter(47, "Title", "Id");
            columns.AddComponentParameter(48, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(50);
            columns.AddComponentParameter(51, "Property", "Sim7600ComPort");
            columns.AddComponentParameter(52, "Title", "COM Port");
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(54);
            columns.AddComponentParameter(55, "Property", "BaudRate");
            columns.AddComponentParameter(56, "Title", "Baud Rate");
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(58);
            columns.AddComponentParameter(59, "Property", "SmsEnabled");
            columns.AddComponentParameter(60, "Title", "Sms Enabled");
            columns.AddComponentParameter(61, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(63);
            columns.AddComponentParameter(64, "Property", "CallEnabled");
            columns.AddComponentParameter(65, "Title", "Call Enabled");
            columns.AddComponentParameter(66, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(68);
            columns.AddComponentParameter(69, "Property", "TestMobileNumber");
            columns.AddComponentParameter(70, "Title", "Test Mobile Number");
            columns.AddComponentParameter(71, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(73);
            columns.AddComponentParameter(74, "Property", "ModifiedOn");
            columns.AddComponentParameter(75, "Title", "Modified On");
            columns.AddComponentParameter(76, "Visible", false);
            columns.CloseComponent();

            // Test SMS button
            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(78);
            // This column has no Property, so it offers no filtering or sorting and is excluded
            // from exports by the IsNullOrEmpty check.
            columns.AddComponentParameter(79, "Title", "Test SMS");
            columns.AddComponentParameter(80, "Width", "120px");
            columns.AddComponentParameter(81, "Filterable", false);
            columns.AddComponentParameter(82, "Sortable", false);
            // The grid calls this template once per row with that row's record. The lambda
            // captures it, so each button acts on its own row.
            columns.AddAttribute(83, "Template", (RenderFragment<PortSetting>)(portSetting => button =>
            {
                button.OpenComponent<RadzenButton>(84);
                button.AddComponentParameter(85, "Text", "SMS");
                button.AddComponentParameter(86, "Icon", "sms");
                button.AddComponentParameter(87, "ButtonStyle", ButtonStyle.Success);
                button.AddComponentParameter(88, "Size", ButtonSize.Small);
                button.AddComponentParameter(89, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => TestSMS(portSetting)));
                // Stopping propagation keeps the button's click from also being handled by the
                // grid row beneath it.
                button.AddEventStopPropagationAttribute(90, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();

            // Test Call button
            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(92);
            columns.AddComponentParameter(93, "Title", "Test Call");
            columns.AddComponentParameter(94, "Width", "120px");
            columns.AddComponentParameter(95, "Filterable", false);
            columns.AddComponentParameter(96, "Sortable", false);
            columns.AddAttribute(97, "Template", (RenderFragment<PortSetting>)(portSetting => button =>
            {
                button.OpenComponent<RadzenButton>(98);
                button.AddComponentParameter(99, "Text", "Call");
                button.AddComponentParameter(100, "Icon", "call");
                button.AddComponentParameter(101, "ButtonStyle", ButtonStyle.Primary);
                button.AddComponentParameter(102, "Size", ButtonSize.Small);
                // Like the SMS button, this passes the row's captured record.
                button.AddComponentParameter(103, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => TestCall(portSetting)));
                button.AddEventStopPropagationAttribute(104, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();

            // An untitled action column holding the per-row delete button.
            columns.OpenComponent<RadzenDataGridColumn<PortSetting>>(106);
            columns.AddComponentParameter(107, "Filterable", false);
            columns.AddComponentParameter(108, "Sortable", false);
            columns.AddComponentParameter(109, "Width", "70px");
            columns.AddComponentParameter(110, "TextAlign", TextAlign.Center);
            columns.AddAttribute(112, "Template", (RenderFragment<PortSetting>)(portSetting => button =>
            {
                button.OpenComponent<RadzenButton>(113);
                button.AddComponentParameter(114, "ButtonStyle", ButtonStyle.Danger);
                button.AddComponentParameter(115, "Icon", "delete");
                button.AddComponentParameter(116, "Size", ButtonSize.Medium);
                button.AddComponentParameter(117, "Shade", Shade.Lighter);
                button.AddComponentParameter(118, "Variant", Variant.Flat);
                // The click args and the row's record are both forwarded, so the delete targets
                // that record's Id.
                button.AddComponentParameter(119, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, portSetting)));
                button.AddEventStopPropagationAttribute(120, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();
        }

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
        public SCADASettingsService SCADASettingsService { get; set; }

        /// <summary>
        /// Used only by TestSMS and TestCall.
        /// </summary>
        [Inject]
        public SCADAWEB.Services.ISim7600Service Sim7600Service { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Replaced on each load or search, never mutated in place. It stays null until the first
        /// query completes.
        /// </summary>
        protected IEnumerable<SCADAWEB.Models.SCADASettings.PortSetting> portSettings;
        protected RadzenDataGrid<SCADAWEB.Models.SCADASettings.PortSetting> grid0;
        /// <summary>
        /// Starts empty. It is read by the initial load, updated by Search, and passed to
        /// ExportFilter, so exports follow the last text typed.
        /// </summary>
        protected string search = "";
    }
}
