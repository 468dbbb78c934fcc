/*
 * Lists the languages from the loaded server configuration for the page to show. When the user
 * picks one, it asks the server to change the user's language and passes a callback that stores
 * the choice locally and then restarts the app. The whole call runs through SetBusyAsync, so the
 * page is marked busy while it runs.
 */
using System.Windows.Input;
using AbpFramework.Models;
using MvvmHelpers.Commands;
using RenriRen.Shared.Dtos.Profile;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Services.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// The languages the server offers. Choosing one saves it as the user's language on the server and
/// restarts the app, which then loads its texts in that language.
/// </summary>
public class SelectLanguageViewModel : BasePageViewModel
{
    private readonly IProfileAppService ProfileAppService;

    private List<LanguageInfo> _Languages;
    public List<LanguageInfo> Languages { get => _Languages; set => SetProperty(ref _Languages, value); }

    public ICommand SelectLanguageCommand { get; private set; }

    public SelectLanguageViewModel(IDependencyObj dependencyObj, IProfileAppService profileAppService) : base(dependencyObj)
    {
        ProfileAppService = profileAppService;
        SelectLanguageCommand = new AsyncCommand<object>(SelectLanguage);
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // Null when no configuration or localization section has been loaded; the null-conditional
        // chain leaves the list null instead of throwing.
        Languages = ApplicationContext.Configuration?.Localization?.Languages;
    }

    private async Task SelectLanguage(object language)
    {
        // The command parameter arrives as object; anything other than a LanguageInfo, including
        // null, is ignored.
        if (language is not LanguageInfo languageInfo)
            return;

        await SetBusyAsync(() => CallWithCallBackAsync(
            () => ProfileAppService.ChangeLanguage(new ChangeUserLanguageDto { LanguageName = languageInfo.Name }),
            async () =>
            {
                // The local store is awaited before RestartApp, so the choice is written before
                // the app goes down.
                await GenericDataDatabaseService.StoreLanguageInfoAsync(languageInfo);
                AppShared.RestartApp();
            }));
    }
}
