/*
 * Gives each page a white-to-grey background gradient and ties the page to an optional view model.
 * SetViewModel stores the model and makes it the binding context. Appearing and disappearing
 * events are forwarded to it after a short delay, back-button handling is handed to it, and
 * Dispose, which the finalizer also calls, disposes it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using XFGloss;

namespace DTCOTimer.Core
{
	public class BasePage : ContentPage, IDisposable
	{
		protected BaseViewModel BaseViewModel { get; private set; }

		public BasePage()
		{
			var gradient = new Gradient
			{
				Rotation = 180,
				Steps = new GradientStepCollection
				{
				   new GradientStep(Color.FromHex("#ffffff"), 0.0f),
				   new GradientStep(Color.FromHex("#c6c6c6"), 1.0f),
				}
			};
			ContentPageGloss.SetBackgroundGradient(this, gradient);
		}

		~BasePage()
		{
			Dispose();
		}

		public void Dispose()
		{
			BaseViewModel?.Dispose();
		}

		public void SetViewModel(BaseViewModel viewModel)
		{
			// The binding context and the typed property hold the same object, so XAML bindings
			// and code-behind calls see one model.
			BindingContext = BaseViewModel = viewModel;
		}

		public T GetViewModel<T>() where T : class => BaseViewModel as T;

		public void SetToolBarItems(string title, ICommand command, ToolbarItemOrder itemOrder, int itemPriority)
		{
			ToolbarItems.Add(new ToolbarItem
			{
				Text = title,
				Command = command,
				Order = itemOrder,
				Priority = itemPriority
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Task.Run puts the 50 ms wait and OnPageAppearing on a thread-pool thread, so this
			// override returns before the view model has run.
			System.Threading.Tasks.Task.Run(async () => 
			{
				await System.Threading.Tasks.Task.Delay(50);
				if (BaseViewModel != null)
					await BaseViewModel.OnPageAppearing();
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			System.Threading.Tasks.Task.Run(async () =>
			{
				await System.Threading.Tasks.Task.Delay(50);
				if (BaseViewModel != null)
					await BaseViewModel.OnPageDisappearing();
			});
		}

		protected override bool OnBackButtonPressed()
		{
			// The view model's answer replaces the default; in Xamarin.Forms, returning true stops
			// the back navigation.
			if (BaseViewModel != null)
				return BaseViewModel.OnBackButtonPressed();
			else
				return base.OnBackButtonPressed();
		}
	}

	public class BasePage<T> : BasePage where T : BaseViewModel
	{
		/// <summary>
		/// Null if no view model was set or the one set is not a T.
		/// </summary>
		public T ViewModel => BaseViewModel as T;
    }
}
