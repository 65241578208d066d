/*
 * A Blazor page for signed-in users that hand-builds a Radzen form for entering one
 * UserNotification record and saves it through UserNotificationsService. On initialization it
 * creates an empty record and loads the location choices from SCADAService. The render methods
 * then bind text boxes, a role dropdown, a multi-select location dropdown and a hidden date picker
 * to that record and to the page's own fields. On submit the chosen locations are joined into the
 * Department property and the record is created. Success closes the dialog with the saved object,
 * a failure shows an alert instead, and Cancel closes the dialog with null.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Components.Layout;
using SCADAWEB.Models.UserNotifications;
using System.Linq.Expressions;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// Route and Layout let the component render as a standalone page, while its results are handed
    /// back only through DialogService.Close.
    /// </summary>
    [Authorize]
    [Route("/add-user-notification")]
    [Layout(typeof(MainLayout))]
    public class AddUserNotification : ComponentBase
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

        [Inject]
        public UserNotificationsService UserNotificationsService { get; set; }
        [Inject]
        public SCADAService SCADAService { get; set; }


        /// <summary>
        /// Set only in FormSubmit's catch block and read by the alert's Visible parameter; nothing
        /// shown sets it back to false.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null until OnInitializedAsync assigns it, and the form's Visible parameter checks for
        /// that.
        /// </summary>
        protected UserNotification userNotification;

        List<string> dept = new List<string> {
            "Civil",
            "Mechanical",
            "Electrical",
            "Instrumentation",
            "HVAC",
            "Lab Furniture",
            "Utility",
            "Safety",
            "Others"
        };

        /// <summary>
        /// Fixed options for the User Role dropdown; the chosen string is stored as-is in UserRole.
        /// </summary>
        List<string> roles = new List<string>
        {
            "Manager",
            "Engineer",
            "User"
        };

        /// <summary>
        /// Starts empty and is replaced once GetLocationsAsync completes, so a render during that
        /// await shows a location dropdown with no options.
        /// </summary>
        List<string> locations = new List<string>();
        /// <summary>
        /// Kept apart from the record because the multi-select yields a sequence while Department
        /// is filled with a single string at submit time.
        /// </summary>
        IEnumerable<string> selectedLocations = new List<string>();

        protected override async Task OnInitializedAsync()
        {
            Console.WriteLine("OnInitializedAsync started");
            // The record is assigned before the first await, so a render that happens while
            // locations are still loading already has an object to bind to.
            userNotification = new UserNotification();
            userNotification.EmpId = "123";
            locations = await SCADAService.GetLocationsAsync();
            Console.WriteLine("UserNotification object created");
            await base.OnInitializedAsync();
            Console.WriteLine("OnInitializedAsync completed");
        }

        /// <summary>
        /// Runs through the form's Submit callback. Because that callback was created with this
        /// page as receiver, the page re-renders when the method finishes.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The selections are flattened with commas: choosing "A" and "B" gives "A,B", and
                // choosing nothing gives an empty string.
                userNotification.Department = string.Join(",", selectedLocations);
                await UserNotificationsService.CreateUserNotification(userNotification);
                // Reached only if creation did not throw, so the dialog's caller receives the
                // record that was sent to the service.
                DialogService.Close(userNotification);
            }
            catch (Exception)
            {
                // Any exception from the join or the create call lands here. The dialog stays
                // open, and the re-render after the callback shows the danger alert.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously; passing null to Close lets the caller
        /// tell a cancel from a save.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// This is a hand-written render tree. Sequence numbers are constants at each call site so
        /// the diffing can match frames between renders. Each nested RenderFragment gets its own
        /// builder and restarts at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add UserNotification")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            // SizeMD 12 spans the full 12-column Radzen grid from medium screens up.
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            // Read at build time, so the alert appears only on a render after errorVisible
            // changes.
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save UserNotification")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<UserNotification>>(7);
            builder.AddComponentParameter(8, "Data", userNotification);
            builder.AddComponentParameter(9, "Visible", userNotification != null);
            // FormSubmit takes no argument; the Func<Task> overload of the factory drops the
            // submitted UserNotification value.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<UserNotification>(this, FormSubmit));
            // The EditContext is ignored, and the same BuildFormContent fragment is returned for
            // every context.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddComponentParameter(3, "Style", "margin-top:1rem;");
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each field takes its own block of outer sequence numbers: 0, 10 and 20 for the text
        /// boxes, and 30, 40 and 50 for the others. For example, Email uses 20–23 through
        /// AddTextField, so the blocks never overlap.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddTextField(builder, 0, "Emp Name", "EmpName", userNotification.EmpName,
                value => userNotification.EmpName = value, () => userNotification.EmpName);
            AddTextField(builder, 10, "Mobile Phone", "MobilePhone", userNotification.MobilePhone,
                value => userNotification.MobilePhone = value, () => userNotification.MobilePhone);
            AddTextField(builder, 20, "Email", "Email", userNotification.Email,
                value => userNotification.Email = value, () => userNotification.Email);

            builder.OpenComponent<RadzenFormField>(30);
            builder.AddComponentParameter(31, "Text", "User Role");
            builder.AddComponentParameter(32, "Variant", Variant.Text);
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(0);
                field.AddComponentParameter(1, "Data", roles);
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", "UserRole");
                field.AddAttribute(4, "MaxLength", "200");
                field.AddComponentParameter(5, "Value", userNotification.UserRole);
                // ValueChanged writes the picked role back into the record, and ValueExpression
                // tells the form which property the field stands for.
                field.AddComponentParameter(6, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => userNotification.UserRole = value));
                field.AddComponentParameter(7, "ValueExpression",
                    (Expression<Func<string>>)(() => userNotification.UserRole));
                field.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenFormField>(40);
            builder.AddComponentParameter(41, "Text", "Location");
            builder.AddComponentParameter(42, "Variant", Variant.Text);
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(field =>
            {
                // Typing the dropdown as IEnumerable<string> together with Multiple makes Value
                // the whole set of selected locations, shown as chips.
                field.OpenComponent<RadzenDropDown<IEnumerable<string>>>(0);
                field.AddComponentParameter(1, "Data", locations);
                field.AddComponentParameter(2, "Multiple", true);
                field.AddComponentParameter(3, "Chips", true);
                field.AddComponentParameter(4, "Style", "display: block; width: 100%");
                field.AddComponentParameter(5, "Name", "Department");
                field.AddAttribute(6, "MaxLength", "200");
                // Bound to selectedLocations rather than to the record; FormSubmit copies it into
                // Department.
                field.AddComponentParameter(7, "Value", selectedLocations);
                field.AddComponentParameter(8, "ValueChanged",
                    EventCallback.Factory.Create<IEnumerable<string>>(this, value => selectedLocations = value));
                field.AddComponentParameter(9, "ValueExpression",
                    (Expression<Func<IEnumerable<string>>>)(() => selectedLocations));
                field.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenFormField>(50);
            builder.AddComponentParameter(51, "Text", "Created At");
            builder.AddComponentParameter(52, "Variant", Variant.Text);
            // This field is hidden, so the date picker inside never shows and CreatedAt keeps
            // whatever value the new record was created with.
            builder.AddComponentParameter(53, "Visible", false);
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime>>(0);
                // If the field is made visible, dd/MM/yyyy shows day before month, so the fifth of
                // March appears as 05/03.
                field.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", "CreatedAt");
                field.AddComponentParameter(4, "Value", userNotification.CreatedAt);
                field.AddComponentParameter(5, "ValueChanged",
                    EventCallback.Factory.Create<DateTime>(this, value => userNotification.CreatedAt = value));
                field.AddComponentParameter(6, "ValueExpression",
                    (Expression<Func<DateTime>>)(() => userNotification.CreatedAt));
                field.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one labelled text box and uses outer sequence numbers sequence to sequence+3. The
        /// value is captured when the tree is built, so the box shows the record's value as of this
        /// render. setValue writes edits back, and valueExpression names the bound property for
        /// validation.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string text, string name, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", text);
            builder.AddComponentParameter(sequence + 2, "Variant", Variant.Text);
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(0);
                field.AddComponentParameter(1, "Style", "display: block; width: 100%");
                field.AddComponentParameter(2, "Name", name);
                // The cast to long? is needed so the value is assignable to the text box's
                // MaxLength parameter when parameters are set.
                field.AddComponentParameter(3, "MaxLength", (long?)200);
                field.AddComponentParameter(4, "Value", value);
                field.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                field.AddComponentParameter(6, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Save is a Submit-type button with no Click handler, so pressing it submits the enclosing
        /// form and reaches FormSubmit that way. Cancel has its own Click callback instead.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(3, "Icon", "save");
            builder.AddComponentParameter(4, "Text", "Save");
            builder.AddComponentParameter(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Variant", Variant.Flat);
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }
    }
}
