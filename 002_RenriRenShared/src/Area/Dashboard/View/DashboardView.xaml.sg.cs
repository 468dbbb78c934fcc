using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace RenriRen.Shared.Area.Dashboard.View {
    public partial class DashboardView : global::RenriRen.Shared.Infrastructure.BaseUI.BaseContentPage {

        private sealed partial class ra {
            internal object LoadDataTemplate() {
                var border = new Border();
                var templateScope = new NameScope();
                // Each card gets its own name scope, so names inside one card never clash with
                // those in another.
                NameScope.SetNameScope(border, templateScope);
                border.Margin = new Thickness(5);
                border.Padding = new Thickness(0, 0);
                // Floats scaled to bytes give RGB 255, 152, 72.
                border.BackgroundColor = new Color(1f, 0.59607846f, 0.28235295f, 1f);
                border.HorizontalOptions = LayoutOptions.FillAndExpand;
                border.Stroke = Brush.Transparent;
                border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
                border.VerticalOptions = LayoutOptions.FillAndExpand;

                var tapGesture = new TapGestureRecognizer();
                // The binding source is the element named "dashboardPage", so the command comes
                // from the page's BindingContext rather than from the notification item the card
                // is bound to.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.GotoNotificationDetailedCommand", source: FindByName(templateScope, "dashboardPage")));
                // "." passes the whole notification item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                border.GestureRecognizers.Add(tapGesture);

                var grid = new Grid {
                    Margin = new Thickness(0, 0, 8, 0),
                    Padding = new Thickness(0),
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(new GridLength(25)),
                        new ColumnDefinition(new GridLength(2)),
                        new ColumnDefinition(GridLength.Auto)),
                };

                var icon = new Image {
                    Margin = new Thickness(3, 0, 3, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    Source = ImageSource.FromFile("notification_icon.png"),
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(icon, 0);
                grid.Children.Add(icon);

                var separator = new BoxView {
                    HeightRequest = 27,
                    Opacity = 0.3,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 1,
                };
                Grid.SetColumn(separator, 1);
                separator.Color = (Color)FindResource("WhiteColor");
                grid.Children.Add(separator);

                var titleLabel = new Label {
                    Margin = new Thickness(5, 0, 5, 0),
                };
                Grid.SetColumn(titleLabel, 2);
                titleLabel.FontFamily = (string)FindResource("RegularFontFamily");
                titleLabel.FontSize = 14;
                // The title stays on one line and is cut with an ellipsis at the end.
                titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
                titleLabel.MaxLines = 1;
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                titleLabel.TextColor = (Color)FindResource("WhiteColor");
                titleLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(titleLabel);

                border.Content = grid;
                return border;
            }

            private object FindByName(INameScope templateScope, string name) {
                // Scopes are searched nearest first, so a name inside this card wins over the same
                // name on the page; null scopes are skipped, and a name found nowhere throws and
                // the card cannot be built.
                INameScope[] scopes = { templateScope, _scope188, _scope173, _scope5, _scope4, _scope0 };
                foreach (INameScope scope in scopes) {
                    object element = scope?.FindByName(name);
                    if (element != null)
                        return element;
                }
                throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
            }

            /// <summary>
            /// Resources on the parent elements are checked before the application's; a missing key
            /// throws rather than returning null.
            /// </summary>
            private object FindResource(string key) {
                foreach (object parent in parentValues) {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
