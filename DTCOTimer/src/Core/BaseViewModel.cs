using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core
{
    /// <summary>
    /// Base of the page view models: page state, commands, and navigation and dialogs sent
    /// through MessageBus to NavigationService and DialogService.
    /// </summary>
    public abstract class BaseViewModel : Bindable, IDisposable
    {
        private bool _disposed;

        public PageStateEnum State
        {
            get => Get(PageStateEnum.Clean);
            set => Set(value);
        }

        protected ICommand MakeCommand(Action action) => new Command(action);

        protected ICommand MakeCommand<T>(Action<T> action) => new Command<T>(action);

        protected ICommand MakeNavigateToCommand(string pageName, NavigationModeEnum mode, string title, bool animated = false)
        {
            return new Command(() => NavigateTo(pageName, mode, title, null, animated));
        }

        /// <summary>
        /// The parameter goes to the constructor of the page's view model; without it the
        /// parameterless one is used.
        /// </summary>
        protected void NavigateTo(string pageName, NavigationModeEnum mode, string title, object parameter = null,
                                  bool animated = false, bool hasNavigationBar = true)
        {
            MessageBus.SendMessage(Variables.NavigationPushMessage, new NavigationInfo
            {
                PageName = pageName,
                Mode = mode,
                Title = title,
                Parameter = parameter,
                Animated = animated,
                HasNavigationBar = hasNavigationBar
            });
        }

        protected void NavigateBack()
        {
            MessageBus.SendMessage(Variables.NavigationPopMessage);
        }

        protected void ShowLoading(string text = "")
        {
            MessageBus.SendMessage(Variables.DialogShowLoadingMessage, text);
        }

        protected void HideLoading()
        {
            MessageBus.SendMessage(Variables.DialogHideLoadingMessage);
        }

        public static void ShowAlert(string title, string message)
        {
            MessageBus.SendMessage(Variables.DialogAlertMessage, new DialogAlertInfo
            {
                Title = title,
                Message = message,
                Cancel = AppLocalization.Ok
            });
        }

        /// <summary>
        /// Completes with true when the positive button is pressed.
        /// </summary>
        public static Task<bool> ShowQuestion(string title, string question, string positive, string negative)
        {
            var completion = new TaskCompletionSource<bool>();
            MessageBus.SendMessage(Variables.DialogQuestionMessage, new DialogQuestionInfo
            {
                Title = title,
                Question = question,
                Positive = positive,
                Negative = negative,
                OnCompleted = answer => completion.TrySetResult(answer)
            });
            return completion.Task;
        }

        public virtual Task OnPageAppearing() => Task.CompletedTask;

        public virtual Task OnPageDisappearing() => Task.CompletedTask;

        /// <summary>
        /// True keeps the default back navigation from happening.
        /// </summary>
        public virtual bool OnBackButtonPressed() => false;

        /// <summary>
        /// Runs Dispose(true) once, however often it is called.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
