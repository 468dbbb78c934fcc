/*
 * Base page that hides the navigation bar on each page deriving from it and, on iOS only, turns on
 * safe-area insets so content stays clear of the system bars.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using Microsoft.Maui.Controls.Shapes;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Controls
{
    public  class BaseView : BaseContentPage
    {
        public BaseView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            
            if (Device.RuntimePlatform == Device.iOS)
                On<iOS>().SetUseSafeArea(true);
        }

    }
}
