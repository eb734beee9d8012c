/*
 * Receives the alert, question and loading messages that MessageBus sends through MessagingCenter,
 * and carries each out on the main thread against the page on top: the last modal page if there is
 * one, otherwise the main page, unwrapped to a NavigationPage's current page. Init must run before
 * any of those messages are sent, since the subscriptions are made there. Alerts and questions
 * await the platform dialog and then invoke the info's OnCompleted callback, so callers get the
 * result later; failures are logged, not thrown.
 */
using System;
using System.Linq;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.Services
{
    /// <summary>
    /// Shows the dialog messages on the page in front, on the main thread. Loading is that page's
    /// IsBusy.
    /// </summary>
    public class DialogService
    {
        // MessagingCenter holds its subscribers weakly; this keeps the service alive.
        private static DialogService _instance;
        private readonly Application _application;

        private DialogService(Application application)
        {
            _application = application;
        }

        public static void Init(Application application)
        {
            var service = new DialogService(application);
            // Each handler hands its work to the main thread, because a message can be sent from
            // any thread and page APIs belong on the UI thread.
            MessagingCenter.Subscribe<MessageBus, DialogAlertInfo>(service, Variables.DialogAlertMessage,
                (sender, info) => Device.BeginInvokeOnMainThread(() => service.ShowAlert(info)));
            MessagingCenter.Subscribe<MessageBus, DialogQuestionInfo>(service, Variables.DialogQuestionMessage,
                (sender, info) => Device.BeginInvokeOnMainThread(() => service.ShowQuestion(info)));
            MessagingCenter.Subscribe<MessageBus, string>(service, Variables.DialogShowLoadingMessage,
                (sender, text) => Device.BeginInvokeOnMainThread(() => service.SetLoading(true, text)));
            MessagingCenter.Subscribe<MessageBus>(service, Variables.DialogHideLoadingMessage,
                sender => Device.BeginInvokeOnMainThread(() => service.SetLoading(false, null)));
            _instance = service;
        }

        private Page CurrentPage
        {
            get
            {
                // When modal pages are open they cover MainPage, so the last entry of the modal
                // stack, the topmost one, is chosen.
                var page = _application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage;
                // A NavigationPage shows the page on top of its stack, so dialogs and IsBusy go to
                // that inner CurrentPage, the page the user sees.
                return (page as NavigationPage)?.CurrentPage ?? page;
            }
        }

        /// <summary>
        /// Being async void with no caller to await it, any exception is caught and logged here
        /// instead of escaping.
        /// </summary>
        private async void ShowAlert(DialogAlertInfo info)
        {
            try
            {
                // A null Cancel text falls back to the localized OK label; OnCompleted runs only
                // after the user dismisses the alert.
                await CurrentPage.DisplayAlert(info.Title, info.Message, info.Cancel ?? AppLocalization.Ok);
                info.OnCompleted?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"Unable to show alert. Description: {ex}");
            }
        }

        private async void ShowQuestion(DialogQuestionInfo info)
        {
            try
            {
                // The two-button DisplayAlert gives true for Positive and false for Negative, and
                // that bool is passed to OnCompleted.
                var answer = await CurrentPage.DisplayAlert(info.Title, info.Question, info.Positive, info.Negative);
                info.OnCompleted?.Invoke(answer);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"Unable to show question. Description: {ex}");
            }
        }

        private void SetLoading(bool isBusy, string text)
        {
            // Only the start of a load with text is logged; hiding passes null text and logs
            // nothing.
            if (isBusy && !string.IsNullOrEmpty(text))
            {
                Logger.Instance.Info($"Loading: {text}");
            }

            var page = CurrentPage;
            // With no page yet, the loading state is dropped.
            if (page != null)
            {
                page.IsBusy = isBusy;
            }
        }
    }
}
