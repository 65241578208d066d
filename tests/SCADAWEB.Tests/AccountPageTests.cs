/*
 * Renders the account pages with bUnit on services from the shared factory and drives them through
 * their dialogs. Each test checks both the grid text and the stored state. Users and roles are
 * checked by what the rows show, while passwords are verified through UserManager or a fresh
 * sign-in, since the grid never shows them.
 */
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Components.Pages;
using SCADAWEB.Models;

namespace SCADAWEB.Tests;

/// <summary>
/// The profile menu's pages: Users, Roles and Profile, with the dialogs they open.
/// </summary>
public class AccountPageTests : PageTest
{
    public AccountPageTests(ScadaFactory factory) : base(factory) { }

    private static string[] Rows<TPage>(IRenderedComponent<TPage> page) where TPage : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll(".rz-data-row").Select(row => string.Join(" | ", row.Children.Take(2).Select(c => c.TextContent.Trim()))).ToArray();

    private void ChooseRoles(params string[] roles)
    {
        foreach (var role in roles)
        {
            // Waits until the dialog's multiselect lists the role, then clicks it; an absent role
            // keeps the wait failing until it times out.
            Dialogs.WaitForAssertion(() => Dialogs.FindAll(".rz-multiselect-item").First(item => item.TextContent.Trim() == role).Click());
        }
    }

    [Fact]
    public async Task UsersAreListedAddedWithRolesEditedAndDeleted()
    {
        var page = Context.Render<ApplicationUsers>();
        // Only the seeded admin account exists at the start.
        page.WaitForAssertion(() => Assert.Equal(new[] { "admin@scada.local | Admin" }, Rows(page)));

        Click(page, "Add");
        Dialogs.WaitForElement("form");
        ChooseRoles("Engineer");
        FillDialogAndSave(("Email", "eng@plant.local"), ("Password", "Eng@1234"), ("ConfirmPassword", "Eng@1234"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "admin@scada.local | Admin", "eng@plant.local | Engineer" }, Rows(page)));

        // Double-clicking the second row's first cell opens that user's edit dialog.
        page.FindAll(".rz-data-row")[1].QuerySelector("td")!.DoubleClick();
        Dialogs.WaitForElement("form");
        ChooseRoles("Admin");
        FillDialogAndSave(("Email", "lead@plant.local"), ("Password", "Lead@1234"), ("ConfirmPassword", "Lead@1234"));
        // Admin is added to the user's existing Engineer role, and the row lists both, Admin
        // first.
        page.WaitForAssertion(() => Assert.Equal("lead@plant.local | Admin, Engineer", Rows(page)[1]));
        var users = Service<UserManager<ApplicationUser>>();
        var lead = users.Users.AsNoTracking().Single(u => u.Email == "lead@plant.local");
        // The new password is checked against the store, since the grid does not show it.
        Assert.True(await users.CheckPasswordAsync(lead, "Lead@1234"));

        // The second danger-styled button belongs to the edited user; Ok in the confirmation
        // removes it.
        page.FindAll(".rz-data-row button.rz-danger")[1].Click();
        Dialogs.WaitForAssertion(() => Click(Dialogs, "Ok"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "admin@scada.local | Admin" }, Rows(page)));
    }

    [Fact]
    public void RolesAreAddedAndDeleted()
    {
        var page = Context.Render<ApplicationRoles>();

        Click(page, "Add");
        FillDialogAndSave(("Name", "Operator"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Admin", "Engineer", "Operator" }, page.FindAll(".rz-data-row td:first-child").Select(c => c.TextContent.Trim())));

        Click(page, "Add");
        // Differs from the existing role only in case, yet Identity rejects it, and the dialog
        // shows Identity's message.
        FillDialogAndSave(("Name", "operator"));
        Dialogs.WaitForAssertion(() => Assert.Contains("Role name 'operator' is already taken.", Dialogs.Markup));
        CloseDialog();

        // Index 2 is the third role, the one added above.
        page.FindAll(".rz-data-row button.rz-danger")[2].Click();
        Dialogs.WaitForAssertion(() => Click(Dialogs, "Ok"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Admin", "Engineer" }, page.FindAll(".rz-data-row td:first-child").Select(c => c.TextContent.Trim())));
    }

    [Fact]
    public async Task ProfileChangesTheSignedInUsersPasswordAndRefusesAWrongCurrentOne()
    {
        // Profile works on the principal stored by InitializeAsync, so the test sets it to the
        // seeded admin by hand.
        await Service<SecurityService>().InitializeAsync(new AuthenticationState(new ClaimsPrincipal(
            new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, ScadaFactory.AdminUser) }, "test"))));
        var page = Context.Render<Profile>();

        void Submit(string current, string next)
        {
            page.Find("input[name=OldPassword]").Change(current);
            page.Find("input[name=NewPassword]").Change(next);
            page.Find("input[name=ConfirmPassword]").Change(next);
            page.Find("form").Submit();
        }

        Submit("wrong", "Other@123");
        page.WaitForAssertion(() => Assert.Contains("Incorrect password.", page.Markup));

        Submit(ScadaFactory.AdminPassword, "Admin@456");
        page.WaitForAssertion(() => Assert.Contains("Your password has been changed.", page.Markup));
        // Signing in with the new password shows that the change reached the stored account.
        await Factory.SignedIn(ScadaFactory.AdminUser, "Admin@456");
    }

    [Fact]
    public void AboutUsShowsTheProductsLines()
    {
        var page = Context.Render<AboutUs>();

        // The heading, subtitle and second subtitle texts must appear in this order.
        Assert.Equal(new[] { "OptiSCADA", "SUPERVISORY CONTROL AND DATA ACQUISITION", "INDUSTRIAL SCADA SYSTEM" },
            page.FindAll(".rz-text-h2, .rz-text-subtitle1, .rz-text-subtitle2").Select(t => t.TextContent.Trim()));
    }
}
