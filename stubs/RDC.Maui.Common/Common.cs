// Stand-in for the maker's RDC.Maui.Common library (not to be had): only the members this app calls,
// written from its callers.
using System.ComponentModel;
using System.Net;
using Microsoft.Maui.Controls;
using RDC.Maui.Common.Interfaces;

namespace RDC.Maui.Common.BootStrap
{
    /// <summary>Marker: registered as a singleton under its own type.</summary>
    public interface ISingletonAsSelf { }

    /// <summary>Marker: registered as a singleton under the interfaces it implements.</summary>
    public interface ISingletonAsImplementedInterfaces { }

    /// <summary>Marker: registered as transient under its own type.</summary>
    public interface ITransientAsSelf { }
}

namespace RDC.Maui.Common.Interfaces
{
    /// <summary>Marker for navigation parameters.</summary>
    public interface IParameters { }
}

namespace RDC.Maui.Common.BaseUI
{
    /// <summary>Marker for pages the navigation service can open.</summary>
    public interface IView { }

    /// <summary>What a page tells its view model about navigation.</summary>
    public interface IBasePageViewModel : INotifyPropertyChanged
    {
        void OnNavigatedTo();
        void OnNavigatedFrom();
        void OnApplyParameters(IParameters parameters);
    }

    /// <summary>Raises a property's change notice when its value changes.</summary>
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    /// <summary>The navigation page used as main page before the shell exists; it shows no bar.</summary>
    public class TransparentNavigationPage : NavigationPage
    {
        public TransparentNavigationPage(Page root) : base(root)
        {
            BarBackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
        }
    }
}

namespace RDC.Maui.Common.Extensions
{
    public static class ResourceDictionaryExtensions
    {
        /// <summary>The colour under the key, also from a solid brush; null when missing.</summary>
        public static Microsoft.Maui.Graphics.Color TryGetColor(this ResourceDictionary resources, string key)
        {
            if (!resources.TryGetValue(key, out var value))
                return null;
            return value switch
            {
                Microsoft.Maui.Graphics.Color color => color,
                SolidColorBrush brush => brush.Color,
                _ => null
            };
        }

        /// <summary>The value under the key as T; default when missing or of another type.</summary>
        public static T TryGetValue<T>(this ResourceDictionary resources, string key)
        {
            return resources.TryGetValue(key, out var value) && value is T typed ? typed : default;
        }
    }
}

namespace RDC.Maui.Common
{
    /// <summary>Resolves services from the app's provider, given once after the app is built.</summary>
    public static class ServiceHelper
    {
        public static IServiceProvider Services { get; private set; }

        public static void Initialize(IServiceProvider services) => Services = services;

        public static T GetService<T>() => (T)GetService(typeof(T));

        public static object GetService(Type type) => Services?.GetService(type);
    }

    public static class MainThreadHelper
    {
        /// <summary>Runs the work on the UI dispatcher and completes when the work's task does.</summary>
        public static Task ExecuteOnMainThread(Func<Task> work)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || !dispatcher.IsDispatchRequired)
                return work();
            return dispatcher.DispatchAsync(work);
        }
    }

    /// <summary>Thrown by the API client when the server answers with an HTTP error.</summary>
    public class HttpExceptionHandler : Exception
    {
        public HttpStatusCode StatusCode { get; }

        /// <summary>The raw body of the error answer.</summary>
        public string RequestError { get; }

        public HttpExceptionHandler(HttpStatusCode statusCode, string requestError)
            : base($"{(int)statusCode} {statusCode}")
        {
            StatusCode = statusCode;
            RequestError = requestError;
        }
    }
}
