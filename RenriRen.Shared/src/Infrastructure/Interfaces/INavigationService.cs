/*
 * Page navigation contract: move forward to a view given by generic type or Type, with or without
 * IParameters, go back one step or back to a given view, and open or close popups.
 */
using System;
using System.Threading.Tasks;
using RDC.Maui.Common.BaseUI;
using IView = RDC.Maui.Common.BaseUI.IView;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Infrastructure.Interfaces;

public interface INavigationService
{
    Task InitializeAsync();

    Task NavigateToAsync<TView>() where TView : IView;

    Task NavigateToAsync<TView>(IParameters parameter) where TView : IView;

    Task NavigateToAsync(Type viewType);

    Task NavigateToAsync(Type viewType, IParameters parameter);

    Task NavigateBackAsync();

    Task NavigateBackToAsync<TView>(IParameters parameter = null) where TView : IView;

    Task<object> NavigateToPopupAsync<TView>(IParameters parameter = null);
    
    Task ClosePopUpAsync();
}
