using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using SfAvatarView = Syncfusion.Maui.Core.SfAvatarView;

namespace RenriRen.Shared.Area.Dashboard.View
{
    public partial class DashboardView : BaseContentPage
    {
        /// <summary>
        /// Builds one student card in code, bound to the item's Photo, NameFirstLetters,
        /// StudentFirstName, StudentLastName, EducationClass and Course properties.
        /// </summary>
        private object LoadDataTemplate()
        {
            var card = new Border();
            card.Margin = new Thickness(14, 0, 14, 0);
            // A dynamic resource, unlike the values looked up once by FindTemplateResource,
            // follows later changes to the resource dictionary.
            card.SetDynamicResource(VisualElement.BackgroundProperty, "WhiteToDark");
            card.HeightRequest = 151d;
            card.Stroke = FindTemplateBrush("StrokeColor");
            card.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
            card.StrokeThickness = 1;
            card.Shadow = new Shadow { Brush = Brush.Black, Opacity = 0.1f, Offset = new Microsoft.Maui.Graphics.Point(0d, 15d) };

            var innerCard = new Border();
            innerCard.Margin = new Thickness(4);
            innerCard.SetDynamicResource(VisualElement.BackgroundProperty, "WhiteToDark");
            innerCard.Stroke = FindTemplateBrush("SeparatorLineColor");
            innerCard.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
            innerCard.StrokeThickness = 2;
            // ZIndex 1 draws the inner border above anything else in the outer card.
            innerCard.ZIndex = 1;

            var cardGrid = new Grid();
            // Two equal star rows split the card height between the header and the button row.
            cardGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star));

            var headerGrid = new Grid();

            var avatar = new SfAvatarView();
            avatar.Margin = new Thickness(11, 11, 0, 0);
            avatar.AvatarColorMode = Syncfusion.Maui.Core.AvatarColorMode.DarkBackground;
            avatar.ContentType = Syncfusion.Maui.Core.ContentType.AvatarCharacter;
            avatar.CornerRadius = new CornerRadius(50);
            avatar.HeightRequest = 50d;
            avatar.HorizontalOptions = LayoutOptions.Start;
            // When Photo is empty the avatar shows only its background, and initialsLabel drawn
            // over it supplies the letters.
            avatar.SetBinding(SfAvatarView.ImageSourceProperty, new Binding("Photo"));
            avatar.InitialsType = Syncfusion.Maui.Core.InitialsType.DoubleCharacter;
            avatar.Stroke = Brush.Transparent;
            avatar.VerticalOptions = LayoutOptions.Start;
            avatar.WidthRequest = 50d;
            headerGrid.Children.Add(avatar);

            var initialsLabel = new Label();
            // headerGrid has no row definitions, so this row span and the row and column settings
            // on educationClassLabel leave it in the single cell; placement comes from margins
            // alone.
            Grid.SetRowSpan(initialsLabel, 2);
            // Left margin 18 puts the initials over the 50-wide avatar that starts at 11.
            initialsLabel.Margin = new Thickness(18, 2, 0, 0);
            initialsLabel.FontFamily = (string)FindTemplateResource("BoldFontFamily");
            initialsLabel.FontSize = 25d;
            initialsLabel.HorizontalOptions = LayoutOptions.Start;
            initialsLabel.SetBinding(Label.TextProperty, new Binding("NameFirstLetters"));
            initialsLabel.TextColor = (Microsoft.Maui.Graphics.Color)FindTemplateResource("WhiteColor");
            initialsLabel.VerticalOptions = LayoutOptions.Center;
            headerGrid.Children.Add(initialsLabel);

            var studentNameLabel = new Label();
            // Left margin 70 starts the name just right of the avatar (11 + 50 plus a gap).
            studentNameLabel.Margin = new Thickness(70, 15, 0, 0);
            studentNameLabel.FontFamily = (string)FindTemplateResource("RegularFontFamily");
            studentNameLabel.FontSize = (double)FindTemplateResource("LargeFontSize");
            studentNameLabel.HorizontalOptions = LayoutOptions.Start;
            studentNameLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
            studentNameLabel.VerticalOptions = LayoutOptions.Start;
            var firstNameSpan = new Span();
            firstNameSpan.SetBinding(Span.TextProperty, new Binding("StudentFirstName"));
            var lastNameSpan = new Span();
            lastNameSpan.SetBinding(Span.TextProperty, new Binding("StudentLastName"));
            var studentName = new FormattedString();
            studentName.Spans.Add(firstNameSpan);
            // The literal space keeps first and last name apart, since each span carries only its
            // bound value.
            studentName.Spans.Add(new Span { Text = " " });
            studentName.Spans.Add(lastNameSpan);
            studentNameLabel.FormattedText = studentName;
            headerGrid.Children.Add(studentNameLabel);

            var educationClassLabel = new Label();
            Grid.SetRow(educationClassLabel, 1);
            Grid.SetColumnSpan(educationClassLabel, 3);
            // Top margin 42 puts the class line under the name, which starts at 15.
            educationClassLabel.Margin = new Thickness(70, 42, 0, 0);
            educationClassLabel.FontSize = 13d;
            educationClassLabel.HorizontalOptions = LayoutOptions.Start;
            educationClassLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
            educationClassLabel.VerticalOptions = LayoutOptions.Start;
            var educationClassSpan = new Span { FontFamily = (string)FindTemplateResource("RegularFontFamily") };
            educationClassSpan.SetBinding(Span.TextProperty, new Binding("EducationClass"));
            var separatorSpan = new Span { FontFamily = (string)FindTemplateResource("RegularFontFamily"), Text = " | " };
            var courseSpan = new Span { FontFamily = (string)FindTemplateResource("BoldFontFamily") };
            courseSpan.SetBinding(Span.TextProperty, new Binding("Course"));
            var educationClass = new FormattedString();
            educationClass.Spans.Add(educationClassSpan);
            educationClass.Spans.Add(separatorSpan);
            educationClass.Spans.Add(courseSpan);
            educationClassLabel.FormattedText = educationClass;
            headerGrid.Children.Add(educationClassLabel);

            cardGrid.Children.Add(headerGrid);

            var buttonsGrid = new Grid();
            Grid.SetRow(buttonsGrid, 1);
            buttonsGrid.Margin = new Thickness(5, 0, 5, 10);
            buttonsGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(1.1, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star));
            buttonsGrid.ColumnSpacing = 4d;
            buttonsGrid.HeightRequest = 42d;
            // End alignment with a fixed height of 42 keeps the buttons at the bottom of the
            // second row.
            buttonsGrid.VerticalOptions = LayoutOptions.End;

            var studentDiaryBtn = new Border();
            Grid.SetColumn(studentDiaryBtn, 0);
            studentDiaryBtn.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.05490196f, 0.11764706f, 0.1882353f, 1f);
            studentDiaryBtn.SetDynamicResource(Border.StrokeProperty, "DarkBlueColorToBlue");
            studentDiaryBtn.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
            studentDiaryBtn.StrokeThickness = 2;
            studentDiaryBtn.GestureRecognizers.Add(CreateTemplateTap("BindingContext.GotoStudentDiaryCommand"));
            // The first argument is the icon column's star share against 1 for the text, so 0.4
            // gives the icon about 29% of the button width and 0.5 gives about 33%.
            studentDiaryBtn.Content = CreateTemplateButtonContent(0.4, "diary_small_icon.png", "Calendar");
            buttonsGrid.Children.Add(studentDiaryBtn);

            var studentGradesBtn = new Border();
            Grid.SetColumn(studentGradesBtn, 1);
            studentGradesBtn.Margin = new Thickness(0, 0, 0, 0);
            studentGradesBtn.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.09803922f, 0.5058824f, 1f, 1f);
            studentGradesBtn.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
            studentGradesBtn.StrokeThickness = 2;
            studentGradesBtn.GestureRecognizers.Add(CreateTemplateTap("BindingContext.GotoStudentGradesCommand"));
            studentGradesBtn.Content = CreateTemplateButtonContent(0.4, "grades_small_icon.png", "Grades");
            buttonsGrid.Children.Add(studentGradesBtn);

            var studentAbsencesBtn = new Border();
            Grid.SetColumn(studentAbsencesBtn, 2);
            studentAbsencesBtn.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.9098039f, 0.38431373f, 0.38431373f, 1f);
            studentAbsencesBtn.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
            studentAbsencesBtn.StrokeThickness = 2;
            studentAbsencesBtn.GestureRecognizers.Add(CreateTemplateTap("BindingContext.GotoStudentAbsencesCommand"));
            studentAbsencesBtn.Content = CreateTemplateButtonContent(0.5, "absences_small_icon.png", "Absences");
            buttonsGrid.Children.Add(studentAbsencesBtn);

            cardGrid.Children.Add(buttonsGrid);

            innerCard.Content = cardGrid;
            card.Content = innerCard;
            return card;
        }

        private TapGestureRecognizer CreateTemplateTap(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The command path starts with BindingContext and the source is this page, so the
            // command comes from the page's view model, not from the card's student item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            // "." binds the parameter to the card's own BindingContext, so the command receives
            // the tapped student item.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }

        private Grid CreateTemplateButtonContent(double iconColumnWidth, string iconFile, string textKey)
        {
            var grid = new Grid();
            grid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(iconColumnWidth, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star));
            grid.ColumnSpacing = 3d;

            var icon = new Image();
            icon.HorizontalOptions = LayoutOptions.Center;
            icon.Source = ImageSource.FromFile(iconFile);
            icon.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(icon);

            var label = new Label();
            Grid.SetColumn(label, 1);
            label.FontFamily = "RobotoBold";
            label.FontSize = 11d;
            // The label text is looked up once through TranslateExtension with no service
            // provider, so it does not change when the language changes at runtime.
            label.Text = (string)new TranslateExtension { Text = textKey }.ProvideValue(null);
            label.TextColor = (Microsoft.Maui.Graphics.Color)FindTemplateResource("WhiteColor");
            label.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(label);

            return grid;
        }

        private object FindTemplateResource(string key)
        {
            // Looks in the page's own resources first, then in the application's; a key found in
            // neither gives null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Callers cast the result directly, so a missing key turns into null for reference
            // casts but throws for the Color and double unboxing casts.
            return null;
        }

        private Brush FindTemplateBrush(string key)
        {
            // A resource may be stored as a Color or as a Brush; a Color is wrapped in a
            // SolidColorBrush so Stroke always gets a Brush.
            var value = FindTemplateResource(key);
            if (value is Microsoft.Maui.Graphics.Color color)
                return new SolidColorBrush(color);
            // Any other non-null type throws InvalidCastException here; null passes through as a
            // null brush.
            return (Brush)value;
        }
    }
}
