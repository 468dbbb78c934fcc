// Stand-in for the SimpleToolkit.SimpleShell package (not served here): only the members this app calls.
namespace SimpleToolkit.SimpleShell
{
    /// <summary>
    /// A Shell whose look is its own <see cref="Content"/>: a view tree in which a
    /// <see cref="SimpleNavigationHost"/> marks where the current page goes. Navigation stays Shell's.
    /// </summary>
    public class SimpleShell : Shell
    {
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(SimpleShell), propertyChanged: OnContentChanged);

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var shell = (SimpleShell)bindable;
            if (oldValue is View oldView)
            {
                shell.RemoveLogicalChild(oldView);
            }
            if (newValue is View newView)
            {
                shell.AddLogicalChild(newView);
            }
        }
    }

    /// <summary>Marks the place in <see cref="SimpleShell.Content"/> where the shell's current page is shown.</summary>
    public class SimpleNavigationHost : View
    {
    }

    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: the host draws SimpleShell's Content itself.</summary>
        public static MauiAppBuilder UseSimpleShell(this MauiAppBuilder builder, bool usePlatformTransitions) => builder;
    }
}

// Imported by the app with nothing used from it; a namespace needs a type to exist.
namespace SimpleToolkit.SimpleShell.Command
{
    internal static class NamespacePlaceholder { }
}
