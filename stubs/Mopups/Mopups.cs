// Stand-in for the Mopups package (not served here): only the members this app calls.
using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;

namespace Mopups.Pages
{
    /// <summary>A page shown over the current page by <see cref="IPopupNavigation"/>.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>Whether a tap outside the content pops this page (the host decides what "outside" is).</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        internal void Shown() => OnAppearing();

        internal void Hidden() => OnDisappearing();
    }
}

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        /// <summary>The pages now shown, oldest first; the last one is on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>Raised after a page is pushed.</summary>
        event EventHandler<PopupPage> Pushed;

        /// <summary>Raised after a page is popped.</summary>
        event EventHandler<PopupPage> Popped;

        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Pops the top page; false when there was none.</summary>
        Task<bool> PopAsync(bool animate = true);
    }
}

namespace Mopups.Services
{
    public class MopupService : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new MopupService();

        readonly List<PopupPage> stack = new();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public event EventHandler<PopupPage> Pushed;

        public event EventHandler<PopupPage> Popped;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            ArgumentNullException.ThrowIfNull(page);
            lock (stack)
            {
                stack.Add(page);
            }
            page.Shown();
            Pushed?.Invoke(this, page);
            return Task.CompletedTask;
        }

        public Task<bool> PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (stack)
            {
                if (stack.Count == 0)
                {
                    return Task.FromResult(false);
                }
                page = stack[^1];
                stack.RemoveAt(stack.Count - 1);
            }
            page.Hidden();
            Popped?.Invoke(this, page);
            return Task.FromResult(true);
        }
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: <see cref="MopupService.Instance"/> needs no services.</summary>
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}
