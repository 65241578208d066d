using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace SCADAWEB.Tests;

/// <summary>
/// Renders the program's pages with the services of one request scope of the program, and the
/// dialog host that DialogService opens its dialogs in.
/// </summary>
public abstract class PageTest : IClassFixture<ScadaFactory>, IDisposable
{
    protected readonly ScadaFactory Factory;
    protected readonly BunitContext Context = new();
    protected readonly IServiceScope Scope;
    protected readonly IRenderedComponent<RadzenDialog> Dialogs;

    protected PageTest(ScadaFactory factory)
    {
        Factory = factory;
        Scope = factory.Services.CreateScope();
        // Outside a circuit the program's NavigationManager answers a navigation with a
        // NavigationException that carries the address, as it does while prerendering.
        ((IHostEnvironmentNavigationManager)Service<NavigationManager>()).Initialize("http://localhost/", "http://localhost/");
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.Services.AddRadzenComponents();
        Context.Services.AddFallbackServiceProvider(Scope.ServiceProvider);
        Dialogs = Context.Render<RadzenDialog>();
    }

    protected T Service<T>() where T : notnull => Scope.ServiceProvider.GetRequiredService<T>();

    protected static void Click<TPage>(IRenderedComponent<TPage> page, string text) where TPage : IComponent
        => page.FindAll("button").First(b => b.QuerySelector(".rz-button-text")?.TextContent == text).Click();

    protected static void Add<TPage>(IRenderedComponent<TPage> page, PageTest test, params (string Name, string Value)[] fields) where TPage : IComponent
    {
        Click(page, "Add");
        test.FillDialogAndSave(fields);
    }

    protected static void Search<TPage>(IRenderedComponent<TPage> page, string text, int rows) where TPage : IComponent
    {
        page.Find("input[aria-label='Search by all string columns']").Input(text);
        page.WaitForAssertion(() => Assert.Equal(rows, page.FindAll(".rz-data-row").Count));
    }

    /// <summary>
    /// Types the text into the grid's first column filter (in the filter row or the filter popup), then exports through the item of the
    /// Export split button and downloads the file the page navigates to, as rows of cells.
    /// </summary>
    protected async Task<List<string[]>> FilterAndExport<TPage>(IRenderedComponent<TPage> page, string filter, string item) where TPage : IComponent
    {
        if (page.FindAll(".rz-cell-filter input").Count > 0)
        {
            page.Find(".rz-cell-filter input").Change(filter);
        }
        else
        {
            page.Find("input[id$='-sf']").Change(filter);
            page.Find("form[id$='-form']").Submit();
        }
        page.Find(".rz-splitbutton-menubutton").Click();
        var exception = Assert.Throws<NavigationException>(() => page.FindAll(".rz-splitbutton-menu li").First(li => li.TextContent.Trim() == item).Click());
        var file = await (await Factory.SignedIn()).GetByteArrayAsync(exception.Location);

        if (item == "CSV")
        {
            return System.Text.Encoding.UTF8.GetString(file).Trim('\uFEFF').Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(',')).ToList();
        }

        using var workbook = new ClosedXML.Excel.XLWorkbook(new MemoryStream(file));
        return workbook.Worksheet(1).RowsUsed().Select(r => r.Cells(1, r.LastCellUsed().Address.ColumnNumber).Select(c => c.GetString()).ToArray()).ToList();
    }

    /// <summary>
    /// Types the values into the open dialog's inputs, by input name, and submits its form.
    /// </summary>
    protected void EditFirstRow<TPage>(IRenderedComponent<TPage> page, params (string Name, string Value)[] fields) where TPage : IComponent
    {
        page.Find(".rz-data-row td:nth-child(2)").DoubleClick();
        FillDialogAndSave(fields);
    }

    protected void FillDialogAndSave(params (string Name, string Value)[] fields)
    {
        Dialogs.WaitForElement("form");
        foreach (var (name, value) in fields)
        {
            Dialogs.Find($"input[name={name}]").Change(value);
        }
        Dialogs.Find("form").Submit();
    }

    protected void CloseDialog() => Dialogs.InvokeAsync(() => Context.Services.GetRequiredService<DialogService>().Close());

    /// <summary>
    /// Clicks the delete button of the first grid row and answers the confirmation with yes.
    /// </summary>
    protected void DeleteFirstRow<TPage>(IRenderedComponent<TPage> page) where TPage : IComponent
    {
        page.Find(".rz-data-row button.rz-danger").Click();
        Dialogs.WaitForAssertion(() => Click(Dialogs, "Ok"));
    }

    public void Dispose()
    {
        Context.Dispose();
        Scope.Dispose();
    }
}
