using RenriRen.Shared.Area.Authentication.View;

namespace RenriRen.Tests;

public class AccountTests
{
    [Fact]
    public void J1_StartsOnTheLoginPageWithoutASavedSession()
    {
        var app = TestApp.Start();

        Assert.IsType<LoginView>(app.CurrentPage);
    }
}
