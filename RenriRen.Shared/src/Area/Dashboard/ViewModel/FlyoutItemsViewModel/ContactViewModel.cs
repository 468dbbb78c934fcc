/*
 * Copies the school's contact details from the stored login information on each visit and turns
 * each into a launch command. A tel:, mailto: or web address is built from the current value when
 * tapped, and OpenAsync launches it only if it parses as an absolute URI with more than a bare
 * scheme.
 */
using System.Windows.Input;
using MvvmHelpers.Commands;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// The school's contact details, from the signed-in user's tenant; each opens the phone, mail,
/// map or browser.
/// </summary>
public class ContactViewModel : BasePageViewModel
{
    private string _OrganizationName;
    private string _Phone;
    private string _Email;
    private string _Address;
    private string _URL;

    public string OrganizationName { get => _OrganizationName; set => SetProperty(ref _OrganizationName, value); }
    public string Phone { get => _Phone; set => SetProperty(ref _Phone, value); }
    public string Email { get => _Email; set => SetProperty(ref _Email, value); }
    public string Address { get => _Address; set => SetProperty(ref _Address, value); }
    public string URL { get => _URL; set => SetProperty(ref _URL, value); }

    public ICommand CallCommand { get; private set; }
    public ICommand EmailCommand { get; private set; }
    public ICommand AddressCommand { get; private set; }
    public ICommand WebsiteCommand { get; private set; }

    public ContactViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
        CallCommand = new AsyncCommand(() => OpenAsync("tel:" + Phone));
        EmailCommand = new AsyncCommand(() => OpenAsync("mailto:" + Email));
        // The address is escaped for the query string, e.g. "Main St 5" becomes "Main%20St%205"; a
        // null address becomes an empty query.
        AddressCommand = new AsyncCommand(() => OpenAsync("https://maps.google.com/?q=" + Uri.EscapeDataString(Address ?? string.Empty)));
        WebsiteCommand = new AsyncCommand(() => OpenAsync(URL));
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // Without login information every field becomes null.
        var tenant = ApplicationContext.LoginInfo?.Tenant;
        OrganizationName = tenant?.Name;
        Phone = tenant?.Phone;
        Email = tenant?.Email;
        Address = tenant?.Address;
        URL = tenant?.URL;
    }

    /// <summary>Nothing opens for an empty detail.</summary>
    static async Task OpenAsync(string uri)
    {
        // An empty phone gives "tel:", which either fails to parse or has an AbsoluteUri of only
        // scheme and colon (4 characters, not more than 3 + 1), so nothing opens; "tel:2101234567"
        // has 14 characters and opens. A null URL fails to parse.
        if (Uri.TryCreate(uri, UriKind.Absolute, out var address) && address.AbsoluteUri.Length > address.Scheme.Length + 1)
            await Launcher.OpenAsync(address);
    }
}
