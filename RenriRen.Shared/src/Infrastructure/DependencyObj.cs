/*
 * Bundles the navigation service, application context, popup navigation and local data store into
 * one object, so view models receive a single constructor argument and hand it to their base
 * class.
 */
using Mopups.Interfaces;
using RDC.Maui.Common.BootStrap;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Services.Databases;

namespace RenriRen.Shared.Infrastructure;

public class DependencyObj : IDependencyObj, ISingletonAsImplementedInterfaces
{
    public INavigationService NavigationService { get; }
    public IApplicationContext ApplicationContext { get; }
    public IPopupNavigation PopupNavigation { get; }
    public IGenericDataDatabaseService GenericDataDatabaseService { get; }

    /// <summary>
    /// All four are injected here and never reassigned; the get-only properties expose them
    /// unchanged.
    /// </summary>
    public DependencyObj(INavigationService navigationService, IApplicationContext applicationContext,
        IPopupNavigation popupNavigation, IGenericDataDatabaseService genericDataDatabaseService)
    {
        NavigationService = navigationService;
        ApplicationContext = applicationContext;
        PopupNavigation = popupNavigation;
        GenericDataDatabaseService = genericDataDatabaseService;
    }
}
