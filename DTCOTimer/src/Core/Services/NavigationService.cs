/*
 * Turns navigation messages from MessageBus into page changes on the application's main page, on
 * the main thread. Pages are built by reflection from a name: the class DTCOTimer.Pages.<name> is
 * created, and when it is a BasePage with a matching class in DTCOTimer.Core.ViewModels, a view
 * model is made with the optional parameter and attached. Replacing the root, popping here and
 * popping through the back button each dispose the leaving page when it is IDisposable. Init must
 * run before the messages are sent and before Instance is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Utils;
using Xamarin.Forms;

namespace DTCOTimer.Core.Services
{
    /// <summary>
    /// What NavigateTo asks for.
    /// </summary>
    public class NavigationInfo
    {
        /// <summary>
        /// Name of a class in DTCOTimer.Pages, as listed in PageNavigation.
        /// </summary>
        public string PageName { get; set; }
        /// <summary>
        /// RootPage replaces the whole stack, Modal pushes modally, and any other value pushes
        /// normally.
        /// </summary>
        public NavigationModeEnum Mode { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// When not null it is passed to the view model's constructor; null uses the parameterless
        /// one.
        /// </summary>
        public object Parameter { get; set; }
        public bool Animated { get; set; }
        /// <summary>
        /// Ignored by the public SetMainPage, which always shows the bar.
        /// </summary>
        public bool HasNavigationBar { get; set; }
    }

    /// <summary>
    /// Carries out navigation messages on the app's main page, on the main thread. Pages that
    /// leave the stack are disposed.
    /// </summary>
    public class NavigationService
    {
        private readonly Application _application;

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public static NavigationService Instance { get; private set; }

        private NavigationService(Application application)
        {
            _application = application;
        }

        public static void Init(Application application)
        {
            var service = new NavigationService(application);
            MessagingCenter.Subscribe<MessageBus, NavigationInfo>(service, Variables.NavigationPushMessage,
                (sender, info) => Device.BeginInvokeOnMainThread(() => service.Navigate(info)));
            MessagingCenter.Subscribe<MessageBus>(service, Variables.NavigationPopMessage,
                sender => Device.BeginInvokeOnMainThread(service.NavigateBack));
            Instance = service;
        }

        /// <summary>
        /// Puts the page, in a new NavigationPage, in place of the main page.
        /// </summary>
        public void SetMainPage(string pageName, object parameter, string title)
        {
            // The new page becomes the only page of a fresh stack; every page of the old stacks is
            // disposed.
            SetMainPage(CreatePage(pageName, parameter, title, true));
        }

        private void Navigate(NavigationInfo info)
        {
            try
            {
                // The page is created before the switch, so an unknown name throws and is logged
                // without any change to navigation.
                var page = CreatePage(info.PageName, info.Parameter, info.Title, info.HasNavigationBar);
                switch (info.Mode)
                {
                    case NavigationModeEnum.RootPage:
                        SetMainPage(page);
                        break;
                    case NavigationModeEnum.Modal:
                        // The push task is started but not awaited, so Navigate returns before the
                        // push finishes.
                        _application.MainPage.Navigation.PushModalAsync(page, info.Animated);
                        break;
                    default:
                        // PushAsync needs MainPage to be a NavigationPage, which SetMainPage
                        // always sets up.
                        _application.MainPage.Navigation.PushAsync(page, info.Animated);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"Unable to navigate to {info.PageName}. Description: {ex}");
            }
        }

        private async void NavigateBack()
        {
            try
            {
                var navigation = _application.MainPage.Navigation;
                // Modal pages sit above the navigation stack, so they are popped first: with one
                // modal open, back closes it and the pushed pages stay.
                var page = navigation.ModalStack.Count > 0
                    ? await navigation.PopModalAsync()
                    : await navigation.PopAsync();
                (page as IDisposable)?.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"Unable to navigate back. Description: {ex}");
            }
        }

        private void SetMainPage(Page page)
        {
            // Both stacks are copied before MainPage is replaced, because afterwards the old pages
            // can no longer be reached through MainPage.
            var oldPages = new List<Page>();
            if (_application.MainPage != null)
            {
                oldPages.AddRange(_application.MainPage.Navigation.ModalStack);
                oldPages.AddRange(_application.MainPage.Navigation.NavigationStack);
            }

            var navigationPage = new NavigationPage(page);
            // Pages left through the back button are disposed like those popped here.
            navigationPage.Popped += (sender, e) => (e.Page as IDisposable)?.Dispose();
            _application.MainPage = navigationPage;

            // The old pages are disposed after the swap, once they are no longer shown.
            foreach (var oldPage in oldPages.OfType<IDisposable>())
            {
                oldPage.Dispose();
            }
        }

        private static Page CreatePage(string pageName, object parameter, string title, bool hasNavigationBar)
        {
            var assembly = typeof(NavigationService).Assembly;
            // The true flag makes an unknown page name throw instead of giving null.
            var pageType = assembly.GetType($"DTCOTimer.Pages.{pageName}", true);
            // The page class needs a public parameterless constructor.
            var page = (Page)Activator.CreateInstance(pageType);
            page.Title = title;
            NavigationPage.SetHasNavigationBar(page, hasNavigationBar);

            // Example: DevicesListPage becomes DTCOTimer.Core.ViewModels.DevicesListViewModel; a
            // missing class gives null here, and the page then gets no view model.
            var viewModelType = assembly.GetType($"DTCOTimer.Core.ViewModels.{pageName.Replace("Page", "ViewModel")}");
            if (page is BasePage basePage && viewModelType != null)
            {
                // A non-null parameter selects a constructor that takes it; without such a
                // constructor the call throws.
                var viewModel = parameter == null
                    ? Activator.CreateInstance(viewModelType)
                    : Activator.CreateInstance(viewModelType, parameter);
                basePage.SetViewModel((BaseViewModel)viewModel);
            }

            return page;
        }
    }
}
