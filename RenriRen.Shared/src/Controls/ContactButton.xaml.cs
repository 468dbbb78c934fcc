/*
 * Implements a reusable control whose three bindable properties forward their values to child
 * views declared in the XAML part of this partial class. Text goes to a label, Command goes to an
 * image button and Source sets that same button's image. Each property's change callback copies
 * the new value into the matching child, so values are pushed only when they change.
 */
namespace RenriRen.Shared.Controls;

public partial class ContactButton : Grid
{
    /// <summary>
    /// The static callback casts the bindable object to this control and passes the new value to
    /// the instance overload below.
    /// </summary>
    public static readonly BindableProperty TextProperty =
      BindableProperty.Create(nameof(Text), typeof(string), typeof(ContactButton), null, BindingMode.TwoWay,
          propertyChanged: TextPropertyChanged);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ContactButton)bindable).TextPropertyChanged((string)newValue);
    }

    private void TextPropertyChanged(string newValue)
    {
        // Only the new value is used; the old value is ignored.
        label.Text = newValue;
    }

    public static readonly BindableProperty CommandProperty =
     BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(ContactButton), null,
         BindingMode.TwoWay,
         propertyChanged: (b, o, n) => (b as ContactButton).CommandPropertyChanged((System.Windows.Input.ICommand)n));

    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Replaces the image button's command outright, so the command set last is the one that runs.
    /// </summary>
    private void CommandPropertyChanged(System.Windows.Input.ICommand n) => imageButton.Command = n;

    public static readonly BindableProperty SourceProperty =
     BindableProperty.Create(nameof(Source), typeof(string), typeof(ContactButton), null,
         BindingMode.TwoWay,
         propertyChanged: SourcePropertyChanged);

    public string Source
    {
        get => (string)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue) 
        => ((ContactButton)bindable).SourcePropertyChanged((string)newValue);

    /// <summary>
    /// The string is assigned straight to the image button's Source, relying on MAUI's implicit
    /// conversion from string to ImageSource.
    /// </summary>
    private void SourcePropertyChanged(string newValue) => imageButton.Source = newValue;

    public ContactButton()
    {
        // This call creates the label and imageButton children that the change callbacks write to.
        InitializeComponent();
    }
}
