// Stand-in for Xamarin.Forms.Platform.Android's Platform and FormsAppCompatActivity: shows the
// app's pages (IsPlatformEnabled, appearing and disappearing as the main page, navigation and
// modal stacks change), creates the exported renderers of the elements on shown pages, keeps the
// alerts the pages raise until they are answered, sends the back button, and sends start, sleep
// and resume to the Application as the activity starts, stops and restarts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Log = Android.Util.Log;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Xamarin.Forms.Application _application;
        private Platform _platform;
        private bool _started;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            _platform = new Platform(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                _application.SendStart();
            }
            else
            {
                _application.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            _platform?.Dispose();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (_platform != null && _platform.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }

    public class Platform : IDisposable
    {
        private readonly Context _context;
        private readonly Xamarin.Forms.Application _application;
        private readonly Dictionary<VisualElement, IVisualElementRenderer> _renderers =
            new Dictionary<VisualElement, IVisualElementRenderer>();
        private readonly HashSet<NavigationPage> _navigationPages = new HashSet<NavigationPage>();
        private readonly List<object> _alerts = new List<object>();
        private List<Page> _shown = new List<Page>();
        private bool _syncing;
        private bool _syncAgain;

        public Platform(Context context, Xamarin.Forms.Application application)
        {
            _context = context;
            _application = application;
            Current = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                {
                    Sync();
                }
            };
            application.ModalPushed += (s, e) => Sync();
            application.ModalPopped += (s, e) => Sync();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => AddAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => AddAlert(args));
            Sync();
        }

        /// <summary>The platform of the running activity.</summary>
        public static Platform Current { get; private set; }

        /// <summary>The page on screen: the innermost current page of the top modal or main page.</summary>
        public Page CurrentPage => _shown.LastOrDefault();

        /// <summary>The alert or action sheet in front (AlertArguments or ActionSheetArguments), or null.</summary>
        public object OpenAlert
        {
            get
            {
                lock (_alerts)
                {
                    return _alerts.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// Xamarin.Forms also gives renderers for pages. Here pages never get one, and only
        /// elements of pages now shown have one, so any other element gives null.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            var platform = Current;
            if (platform == null || element == null)
            {
                return null;
            }
            lock (platform._renderers)
            {
                platform._renderers.TryGetValue(element, out var renderer);
                return renderer;
            }
        }

        /// <summary>Presses a button of the alert in front; false if it has no such button.</summary>
        public bool AnswerAlert(string button)
        {
            var alert = OpenAlert;
            var buttons = alert is AlertArguments a ? new[] { a.Accept, a.Cancel }
                : alert is ActionSheetArguments s ? s.Buttons.Concat(new[] { s.Cancel, s.Destruction }) : new string[0];
            var match = buttons.FirstOrDefault(b => Same(button, b));
            if (match != null)
            {
                CloseAlert(alert, alert is AlertArguments args ? (object)(match == args.Accept) : match);
            }
            return match != null;
        }

        /// <summary>The back button: closes an open alert, else goes to the modal or main page.</summary>
        public bool SendBackButtonPressed()
        {
            var alert = OpenAlert;
            if (alert != null)
            {
                CloseAlert(alert, alert is AlertArguments ? (object)false : ((ActionSheetArguments)alert).Cancel);
                return true;
            }
            var modal = _application.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    _application.NavigationProxy.PopModalAsync();
                }
                return true;
            }
            return _application.MainPage?.SendBackButtonPressed() ?? false;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            foreach (var page in _shown)
            {
                Untrack(page);
            }
            _shown.Clear();
            if (Current == this)
            {
                Current = null;
            }
        }

        private static bool Same(string a, string b) => b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Xamarin.Forms on Android shows a dialog for these. Here the arguments are only queued
        /// until AnswerAlert or the back button closes them.
        /// </summary>
        private void AddAlert(object args)
        {
            lock (_alerts)
            {
                _alerts.Add(args);
            }
        }

        /// <summary>Closes the alert with the answer it returns (true or false, or a button).</summary>
        private void CloseAlert(object alert, object answer)
        {
            lock (_alerts)
            {
                _alerts.Remove(alert);
            }
            (alert as AlertArguments)?.SetResult((bool)answer);
            (alert as ActionSheetArguments)?.SetResult((string)answer);
        }

        private void Sync()
        {
            if (!UiThread.IsCurrent)
            {
                UiThread.Post(Sync);
                return;
            }
            if (_syncing)
            {
                _syncAgain = true;
                return;
            }
            _syncing = true;
            try
            {
                do
                {
                    _syncAgain = false;
                    SyncShownPages();
                }
                while (_syncAgain);
            }
            finally
            {
                _syncing = false;
            }
        }

        /// <summary>Pages that left the screen disappear, pages that came on it appear.</summary>
        private void SyncShownPages()
        {
            var shown = new List<Page>();
            Page page = _application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage;
            while (page != null)
            {
                shown.Add(page);
                if (page is NavigationPage navigationPage && _navigationPages.Add(navigationPage))
                {
                    navigationPage.Pushed += (s, e) => Sync();
                    navigationPage.Popped += (s, e) => Sync();
                    navigationPage.PoppedToRoot += (s, e) => Sync();
                }
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            var old = _shown;
            _shown = shown;
            foreach (var gone in Enumerable.Reverse(old).Where(p => !shown.Contains(p)))
            {
                Log.Debug("Platform", "page disappearing: " + gone.GetType().Name);
                gone.SendDisappearing();
                Untrack(gone);
            }
            foreach (var come in shown.Where(p => !old.Contains(p)))
            {
                Log.Debug("Platform", "page appearing: " + come.GetType().Name);
                come.IsPlatformEnabled = true;
                Track(come);
                come.SendAppearing();
            }
        }

        /// <summary>Renderers for the elements of a content page (containers hold only pages).</summary>
        private void Track(Page page)
        {
            if (page is IPageContainer<Page>)
            {
                return;
            }
            page.DescendantAdded += OnDescendantAdded;
            page.DescendantRemoved += OnDescendantRemoved;
            foreach (var element in page.Descendants())
            {
                AddRenderer(element);
            }
        }

        private void Untrack(Page page)
        {
            page.DescendantAdded -= OnDescendantAdded;
            page.DescendantRemoved -= OnDescendantRemoved;
            foreach (var element in page.Descendants())
            {
                RemoveRenderer(element);
            }
        }

        private void OnDescendantAdded(object sender, ElementEventArgs e) => UiThread.Run(() => AddRenderer(e.Element));

        private void OnDescendantRemoved(object sender, ElementEventArgs e) => UiThread.Run(() => RemoveRenderer(e.Element));

        private void AddRenderer(Element element)
        {
            if (!(element is VisualElement visual) || element is Page)
            {
                return;
            }
            lock (_renderers)
            {
                if (_renderers.ContainsKey(visual))
                {
                    return;
                }
            }
            var type = Registrar.Registered.GetHandlerType(visual.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                return;
            }
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, _context);
            lock (_renderers)
            {
                _renderers[visual] = renderer;
            }
            renderer.SetElement(visual);
        }

        private void RemoveRenderer(Element element)
        {
            IVisualElementRenderer renderer = null;
            lock (_renderers)
            {
                if (element is VisualElement visual && _renderers.TryGetValue(visual, out renderer))
                {
                    _renderers.Remove(visual);
                }
            }
            renderer?.Dispose();
        }
    }
}
