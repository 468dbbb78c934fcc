/*
 * A popup page base that passes lifecycle events to its BasePageViewModel binding context:
 * appearing calls OnNavigatedTo, and Shell query attributes go to OnApplyParameters.
 */
using Mopups.Pages;
using RDC.Maui.Common.BaseUI;
using RDC.Maui.Common.BootStrap;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Infrastructure.BaseUI
{
    public class BasePopupPage : PopupPage, RDC.Maui.Common.BaseUI.IView, IQueryAttributable, ITransientAsSelf
    {
        IParameters? parameters = null;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext != null)
            {
                (BindingContext as BasePageViewModel)!.OnNavigatedTo();
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Only the first query entry is used; an empty query, or a value that is not
            // IParameters, gives null.
            parameters = query.FirstOrDefault().Value as IParameters;
            if (BindingContext is BasePageViewModel pageView)
            {
                pageView.OnApplyParameters(parameters!);
            }
        }
    }
}
