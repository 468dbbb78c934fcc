/*
 * Bundles navigation, application context, popup navigation and the local generic data store for a
 * single injected dependency.
 */
using Mopups.Interfaces;
using RenriRen.Shared.Models.Database;
using RenriRen.Shared.Services.Databases;

namespace RenriRen.Shared.Infrastructure.Interfaces;

public interface IDependencyObj
{
    INavigationService NavigationService { get; }
    IApplicationContext ApplicationContext { get; }
    IPopupNavigation PopupNavigation { get; }
    IGenericDataDatabaseService GenericDataDatabaseService { get; }
}
