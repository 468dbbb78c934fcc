// Stand-in for the Syncfusion.Maui.Core package (not served here): only the members this app calls.
namespace Syncfusion.Maui.Core
{
    public enum ContainerType
    {
        None,
    }

    /// <summary>The text style of a hint.</summary>
    public class LabelStyle
    {
        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public Color TextColor { get; set; }
    }

    /// <summary>An input field with a hint above it; its one child (an Entry, a Picker, a Label) is the Content.</summary>
    public class SfTextInputLayout : ContentView
    {
        /// <summary>
        /// Hint, HintLabelStyle, ContainerBackground and Stroke are only stored in this stub, which
        /// shows its Content bare, whereas Syncfusion's SfTextInputLayout draws the hint and the
        /// container around the input.
        /// </summary>
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));

        public static readonly BindableProperty HintLabelStyleProperty =
            BindableProperty.Create(nameof(HintLabelStyle), typeof(LabelStyle), typeof(SfTextInputLayout));

        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.None);

        public static readonly BindableProperty ContainerBackgroundProperty =
            BindableProperty.Create(nameof(ContainerBackground), typeof(Brush), typeof(SfTextInputLayout));

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(SfTextInputLayout));

        /// <summary>
        /// Stored only: this stub adds no reveal button to the Content, unlike Syncfusion, which
        /// shows a toggle icon when this is true.
        /// </summary>
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty =
            BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public LabelStyle HintLabelStyle
        {
            get => (LabelStyle)GetValue(HintLabelStyleProperty);
            set => SetValue(HintLabelStyleProperty, value);
        }

        public ContainerType ContainerType
        {
            get => (ContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        public Brush ContainerBackground
        {
            get => (Brush)GetValue(ContainerBackgroundProperty);
            set => SetValue(ContainerBackgroundProperty, value);
        }

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>Whether the user may reveal the password typed into the Content (an Entry with IsPassword).</summary>
        public bool EnablePasswordVisibilityToggle
        {
            get => (bool)GetValue(EnablePasswordVisibilityToggleProperty);
            set => SetValue(EnablePasswordVisibilityToggleProperty, value);
        }
    }

    public enum AvatarColorMode
    {
        LightBackground,
        DarkBackground,
    }

    public enum ContentType
    {
        Custom,
        AvatarCharacter,
    }

    public enum InitialsType
    {
        DoubleCharacter,
    }

    /// <summary>A round picture of a person: <see cref="ImageSource"/> when there is one.</summary>
    public class SfAvatarView : View
    {
        /// <summary>
        /// This stub keeps ImageSource and the other values but has no code to draw them, unlike
        /// Syncfusion's SfAvatarView, which shows the image or the initials.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfAvatarView));

        public static readonly BindableProperty AvatarColorModeProperty =
            BindableProperty.Create(nameof(AvatarColorMode), typeof(AvatarColorMode), typeof(SfAvatarView), AvatarColorMode.LightBackground);

        public static readonly BindableProperty ContentTypeProperty =
            BindableProperty.Create(nameof(ContentType), typeof(ContentType), typeof(SfAvatarView), ContentType.Custom);

        public static readonly BindableProperty InitialsTypeProperty =
            BindableProperty.Create(nameof(InitialsType), typeof(InitialsType), typeof(SfAvatarView), InitialsType.DoubleCharacter);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfAvatarView), default(CornerRadius));

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SfAvatarView));

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public AvatarColorMode AvatarColorMode
        {
            get => (AvatarColorMode)GetValue(AvatarColorModeProperty);
            set => SetValue(AvatarColorModeProperty, value);
        }

        public ContentType ContentType
        {
            get => (ContentType)GetValue(ContentTypeProperty);
            set => SetValue(ContentTypeProperty, value);
        }

        public InitialsType InitialsType
        {
            get => (InitialsType)GetValue(InitialsTypeProperty);
            set => SetValue(InitialsTypeProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }
    }
}

namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: the stand-in controls need no handlers of their own.</summary>
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
    }
}
