#if ANDROID
using RenriRen.Android.Components.IconLayout;
#endif

using Syncfusion.Maui.Core;
using RenriRen.Shared.Area.Authentication.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

#if IOS
using RenriRen.iOS.Components.IconLayout;
#endif

#if MACCATALYST
using RenriRen.MacCatalyst.Components.IconLayout;
#endif

#if WINDOWS
using RenriRen.Windows.Components.IconLayout;
#endif
namespace RenriRen.Shared.Area.Authentication.View;

public partial class ChangePasswordView : BaseContentPage
{
    public ChangePasswordView(ChangePasswordViewModel changePasswordViewModel)
	{
		BindingContext = changePasswordViewModel;
		InitializeComponent();
		passwordValidationsList.ItemTemplate = new DataTemplate(new IconLabelTemplate().LoadDataTemplate);
	}

    private sealed partial class IconLabelTemplate
    {
        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, "Icon");
            grid.Children.Add(icon);

            var label = new Label();
            Grid.SetColumn(label, 1);
            label.FontFamily = (string)Application.Current.Resources["RegularFontFamily"];
            label.FontSize = 12;
            label.HorizontalOptions = LayoutOptions.Start;
            label.SetBinding(Label.TextProperty, "Text");
            label.SetBinding(Label.TextColorProperty, "Color");
            grid.Children.Add(label);

            return grid;
        }
    }
}
