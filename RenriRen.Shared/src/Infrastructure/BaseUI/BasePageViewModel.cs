/*
 * A base view model that raises property change notifications, holds the navigation, popup and
 * database services it is given, and wraps calls with shared error handling. CallWithCallBackAsync
 * runs a call and then its success callback. Failures go through HTTP, user-friendly and
 * expired-token handling before the fail and finally callbacks, and the generic overload skips the
 * call entirely when there is no internet. SetBusyAsync shows a loading popup and sets IsBusy
 * around a call. HideLoading pops only that popup, so the error handling and the busy wrapper can
 * both call it. Logout, alerts, confirmations, toasts and tenant selection build on these helpers.
 */
using AbpFramework.Models;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.DependencyInjection;
using MvvmHelpers.Commands;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Helpers;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Services.Databases;
using RenriRen.Shared.Services.Interfaces;
using Newtonsoft.Json;
using RDC.Maui.Common;
using RDC.Maui.Common.BaseUI;
using RDC.Maui.Common.BootStrap;
using RDC.Maui.Common.Extensions;
using RDC.Maui.Common.Interfaces;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RenriRen.Shared.Infrastructure.BaseUI
{
    /// <summary>
    /// Derived view models get their services from the IDependencyObj passed to the constructor,
    /// and the virtual navigation hooks do nothing unless a derived class overrides them.
    /// </summary>
    public class BasePageViewModel : IBasePageViewModel, ISingletonAsSelf
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected bool IsOnLoad;

        /// <summary>
        /// Raises PropertyChanged with the name of the member in the lambda, so () =&gt; IsBusy
        /// raises "IsBusy" and the name is checked at compile time rather than typed as a string.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        private static MemberInfo GetMemberInfo(Expression expression)
        {
            // Expects a lambda whose body is a member access. A value-type property seen through
            // object is wrapped in a conversion (UnaryExpression), so its operand is unwrapped
            // first. Any other body, such as a method call, makes the cast throw
            // InvalidCastException.
            LambdaExpression lambda = (LambdaExpression)expression;
            MemberExpression memberExpression;
            if (lambda.Body is UnaryExpression)
            {
                var unary = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unary.Operand;
            }
            else memberExpression = (MemberExpression)lambda.Body;
            return memberExpression.Member;
        }

        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the notification is simply dropped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns false and raises nothing when the default equality comparer finds the new value
        /// equal to the stored one, or when validateValue (given old, then new) rejects it.
        /// Otherwise it stores the value, calls onChanged with old and new, and raises
        /// PropertyChanged. From a setter, CallerMemberName supplies the name of that setter's
        /// property.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action<T, T>? onChanged = null, Func<T, T, bool>? validateValue = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            if (validateValue != null && !validateValue(backingStore, value))
                return false;

            var oldValue = backingStore;
            backingStore = value;
            onChanged?.Invoke(oldValue, backingStore);
            OnPropertyChanged(propertyName);
            return true;
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (SetProperty(ref _isBusy, value))
                    OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        /// <summary>
        /// Notified by the IsBusy setter whenever IsBusy changes.
        /// </summary>
        public bool IsNotBusy => !IsBusy;
        public ICommand BackButtonCommand { get; private set; }
        public IParameters Parameter { get; set; }
        protected INavigationService NavigationService { get; private set; }
        protected IApplicationContext ApplicationContext { get; private set; }
        protected Mopups.Interfaces.IPopupNavigation PopupNavigation { get; private set; }
        protected IGenericDataDatabaseService GenericDataDatabaseService { get; private set; }

        /// <summary>
        /// The services are read out of dependencyObj once, here. BackButtonCommand calls the
        /// virtual BackButtonAsync, so an override changes what the back button does.
        /// </summary>
        public BasePageViewModel(IDependencyObj dependencyObj)
        {
            NavigationService = dependencyObj.NavigationService;
            ApplicationContext = dependencyObj.ApplicationContext;
            PopupNavigation = dependencyObj.PopupNavigation;
            GenericDataDatabaseService = dependencyObj.GenericDataDatabaseService;
            BackButtonCommand = new AsyncCommand(BackButtonAsync);
        }

        public virtual async Task BackButtonAsync()
        {
            await NavigationService.NavigateBackAsync();
        }
        public virtual async Task ClosePopupAsync()
        {
            await NavigationService.ClosePopUpAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// BasePopupPage calls this each time the page appears while this view model is its binding
        /// context.
        /// </summary>
        public virtual void OnNavigatedTo()
        {
        }

        public virtual void OnNavigatedFrom()
        {
        }

        /// <summary>
        /// BasePopupPage calls this with the first value of the Shell query, which can be null.
        /// </summary>
        public virtual void OnApplyParameters(IParameters parameters)
        {
        }

        /// <summary>
        /// An empty or null message falls back to the localized "Loading" text. The push is not
        /// awaited, so the method can return before the popup is on the stack, and it always
        /// returns true.
        /// </summary>
        private bool ShowLoading(string loadingMessage = "")
        {
            if (string.IsNullOrEmpty(loadingMessage))
            {
                loadingMessage = Localize.LocalizeText.GetLocalize("Loading");
            }
            _ = PopupNavigation.PushAsync(new LoadingIndicator(loadingMessage), true);
            return true;
        }

        private async Task HideLoading()
        {
            // Pops only the loading indicator, so a second call (the error handling's, then the busy
            // wrapper's) leaves an open popup below it in place.
            if (PopupNavigation.PopupStack.LastOrDefault() is LoadingIndicator)
            {
                _ = await PopupNavigation.PopAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// With no internet, neither func nor any callback except finallyCallback runs, and no
        /// message is shown. Exceptions from func or successCallback are handled in the catch. An
        /// exception thrown by a handler or by failCallback leaves the method after finallyCallback
        /// has run.
        /// </summary>
        public async Task CallWithCallBackAsync<TResult>(Func<Task<TResult>> func, Func<TResult, Task> successCallback, Func<Exception, Task>? failCallback = null, Action? finallyCallback = null, bool hideExceptionMessage = false)
        {
            successCallback ??= _ => Task.CompletedTask;
            failCallback ??= _ => Task.CompletedTask;

            try
            {
                if (NetworkHelper.HasInternet)
                {
                    TResult result = await func().ConfigureAwait(false);
                    await successCallback(result).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // The checks are separate ifs, and any other exception type gets no message. Every
                // caught exception still reaches failCallback at the end.
                if (ex is HttpExceptionHandler httpException)
                    await ManageHttpException(httpException, hideExceptionMessage);

                if (ex is AbpFramework.UserFriendlyException userFriendlyException)
                    await ManageUserFriendlyException(userFriendlyException);
                // An expired refresh token ends the session: LogOut clears the account and shows
                // the login page before failCallback runs.
                if (ex is AbpFramework.RefreshTokenExpiredException)
                {
                    await LogOut().ConfigureAwait(false);
                }
                await failCallback(ex).ConfigureAwait(false);
            }
            finally
            {
                finallyCallback?.Invoke();
            }
        }

        /// <summary>
        /// Handles errors the same way as the generic overload, but has no internet check, so func
        /// runs even when the device is offline.
        /// </summary>
        public async Task CallWithCallBackAsync(Func<Task> func, Func<Task>? successCallback = null, Func<Exception, Task>? failCallback = null, Action? finallyCallback = null, bool hideExceptionMessage = false)
        {
            successCallback ??= () => Task.CompletedTask;
            failCallback ??= _ => Task.CompletedTask;
            try
            {
                await func().ConfigureAwait(false);
                await successCallback().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                if (ex is HttpExceptionHandler httpException)
                    await ManageHttpException(httpException, hideExceptionMessage);

                if (ex is AbpFramework.UserFriendlyException userFriendlyException)
                    await ManageUserFriendlyException(userFriendlyException);
                if (ex is AbpFramework.RefreshTokenExpiredException)
                {
                    await LogOut().ConfigureAwait(false);
                }
                await failCallback(ex).ConfigureAwait(false);
            }
            finally
            {
                finallyCallback?.Invoke();
            }
        }
        /// <summary>
        /// Any exception from func is caught and dropped, so the caller gets no error. Alerts
        /// appear only if func handles its own failures, for example through CallWithCallBackAsync.
        /// The finally block hides the loading popup and then clears IsBusy, even when func threw.
        /// </summary>
        public async Task SetBusyAsync(Func<Task> func, string? loadingMessage = null)
        {
            // Both null and "" reach ShowLoading as empty and so show the localized Loading text.
            ShowLoading(loadingMessage ?? string.Empty);
            IsBusy = true;
            try
            {
                await func();
            }
            catch (Exception)
            {
            }
            finally
            {
                await HideLoading();
                IsBusy = false;
            }
        }
        private async Task ManageHttpException(HttpExceptionHandler ex, bool hideExceptionMessage)
        {
            // A 401 response, or a call asking for hidden messages, gets no alert and no popup is
            // hidden here; when the call is wrapped, SetBusyAsync's finally block still removes
            // the loading indicator.
            if (ex.StatusCode == System.Net.HttpStatusCode.Unauthorized) return;
            if (!hideExceptionMessage)
            {
                var title = Localize.LocalizeText.GetLocalize("Error");
                var message = string.Empty;
                if (ex.RequestError != null)
                {
                    // RequestError is read as a JSON server error body; an empty or non-JSON body or
                    // a missing error field leaves the message empty, and the alert still shows.
                    AbpFramework.AbpInternalServerError? error = null;
                    try
                    {
                        error = JsonConvert.DeserializeObject<AbpFramework.AbpInternalServerError>(ex.RequestError);
                    }
                    catch (JsonException)
                    {
                    }
                    if (error?.error != null)
                    {
                        message = error.error.message;
                    }
                }
                // The loading indicator is popped before the alert is queued. ShowAlert dispatches
                // to the UI thread and returns without waiting for the alert to close.
                await HideLoading();
                ShowAlert(title, message);
            }
        }

        private async Task ManageUserFriendlyException(AbpFramework.UserFriendlyException ex)
        {
            // The exception's own message is shown as the text, under the app name as the title.
            var title = Localize.LocalizeText.GetLocalize("AppName");
            var message = ex.Message;
            await HideLoading();
            ShowAlert(title, message);
        }

        /// <summary>
        /// Marks this device's push registration as logged out on the server, then clears the local
        /// account and children and returns to login. The cleanup follows the guarded server call, so
        /// it runs even when that call fails.
        /// </summary>
        public async Task LogOut()
        {
            // Both services are looked up through ServiceHelper when this runs, not taken from the
            // constructor's IDependencyObj.
            var mobileService = ServiceHelper.GetService(typeof(IMobileAppService)) as IMobileAppService;
            var notificationServices = ServiceHelper.GetService(typeof(INotificationServices)) as INotificationServices;
            var token = await notificationServices.GetToken().ConfigureAwait(false);
            // The registration is sent with IsLoggedIn false and the current UTC time. Building
            // UserId needs LoginInfo and its User to be set; otherwise this throws before anything
            // local is cleared.
            var entityModel = new Dtos.EntityPushNotificationRegistration()
            {
                DeviceId = Preferences.Get("deviceId", string.Empty),
                DevicePlatform = DeviceInfo.Platform.ToString(),
                IsLoggedIn = false,
                RegistrationCreate = DateTime.UtcNow,
                RegistrationUpdate = DateTime.UtcNow,
                Token = token,
                UserId = ApplicationContext!.LoginInfo!.User.Id
            };
            // The cleanup runs after the server call whether it failed or not, and LogOut returns
            // once the login page is shown.
            await CallWithCallBackAsync(async () =>
            {
                try
                {
                    await mobileService.CreateOrUpdatePushNotificationRegistration(entityModel);
                }
                catch (AbpFramework.RefreshTokenExpiredException)
                {
                    // The session has ended already: there is nothing to sign out of on the server,
                    // and handing this on would start another LogOut.
                }
            }).ConfigureAwait(false);
            // The stored account and the Childrens list are both cleared, so neither carries over
            // into the next login.
            await GenericDataDatabaseService.RemoveAccount().ConfigureAwait(false);
            AppShared.Childrens = null;
            await NavigationService.NavigateToAsync<Area.Authentication.View.LoginView>().ConfigureAwait(false);
        }

        public Task ShowAlertAsync(string title, string message, string cancel = "OK")
        {
            // DisplayAlert runs on the main thread through MainThreadHelper, and cancel is the
            // button's text.
            return MainThreadHelper.ExecuteOnMainThread(() => Application.Current.MainPage.DisplayAlert(title, message, cancel));
        }

        /// <summary>
        /// Pushes a ConfirmPopup that holds the TaskCompletionSource, then waits for the popup to
        /// complete it. The continuation is an async lambda, so ContinueWith returns a
        /// Task&lt;Task&gt; and only the outer task is awaited. The method can therefore return
        /// before ClosePopUpAsync finishes. confirmResult is set before the lambda's first await,
        /// so the returned answer is already final.
        /// </summary>
        public async Task<bool> ShowConfirmationAsync(string message)
        {
            bool confirmResult = false;
            var resultTask = new TaskCompletionSource<bool>();

            await PopupNavigation.PushAsync(new ConfirmPopup(message, resultTask), true);

            await resultTask.Task.ContinueWith(async result =>
            {
                // A cancelled source gives false. A faulted one throws from Result inside the
                // continuation, where nothing observes the exception, so the answer stays false.
                confirmResult = result.IsCompleted && !result.IsCanceled && result.Result;
                await NavigationService.ClosePopUpAsync();
            }).ConfigureAwait(false);
            return confirmResult;
        }

        public void ShowAlert(string title, string message, string? cancel = "OK")
        {
            // Dispatch queues the alert and returns at once, so ShowAlert does not wait for the
            // user; await ShowAlertAsync instead when the next step must wait.
            Application.Current.MainPage.Dispatcher.Dispatch(async () =>
            {
                await ShowAlertAsync(title, message, cancel!);
            });
        }

        /// <summary>
        /// The callback runs only when the user confirms and is never called with false. As async
        /// void, this method cannot be awaited and its exceptions do not reach the caller.
        /// </summary>
        public async void ShowConfirmation(string message, Action<bool> callback)
        {
            if (await ShowConfirmationAsync(message))
            {
                callback(true);
            }
        }

        public async Task ShowToastMessage(string message)
        {
            // The token source is never cancelled, so the toast stays for the full long duration.
            // 14 is the text size.
            var cancellationTokenSource = new CancellationTokenSource();
            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(message, ToastDuration.Long, 14);
            await toast.Show(cancellationTokenSource.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Acts on the school's availability: an available school becomes the tenant and its server
        /// the one called; otherwise the user is told why.
        /// </summary>
        protected async Task IsTenantAvailableExecuted(IsTenantAvailableOutput result, string tenancyName)
        {
            switch (result.State)
            {
                case TenantAvailabilityState.Available:
                    // Switching the tenant and the base URL here, before the next call runs, sends
                    // that call to the school's own server. Value throws if TenantId is null.
                    ApplicationContext.SetAsTenant(tenancyName, result.TenantId.Value, result.OrganizationName);
                    Constants.ChangeBaseUrl(result.ServerRootAddress);
                    break;
                // An inactive or unknown school only gets an alert, and the tenant and base URL
                // stay as they were.
                case TenantAvailabilityState.InActive:
                    await ShowAlertAsync(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("TenantIsNotActive", tenancyName), "OK");
                    break;
                case TenantAvailabilityState.NotFound:
                    await ShowAlertAsync(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("ThereIsNoTenantDefinedWithName{0}", tenancyName), "OK");
                    break;
                // Any other state throws, and the exception goes to the caller.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// As async void, the theme change cannot be awaited, and an exception from SetThemeFunc
        /// does not reach the caller.
        /// </summary>
        protected async void LoadTheme(Styles.Themes themes)
        {
            await AppShared.SetThemeFunc(themes).ConfigureAwait(false);
        }
    }
}
