/*
 * Swaps a ContentView's single child to match a state value. Setting State to a new value and any
 * change to the Conditions list both lead to ChooseContent.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace DTCOTimer.Controls
{
    /// <summary>
    /// Shows the Content of the condition whose State text equals the current state, or nothing.
    /// </summary>
    [ContentProperty("Conditions")]
    public class StateContainer : ContentView
    {
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(object), typeof(StateContainer), null,
                                    propertyChanged: (bindable, oldValue, newValue) => ((StateContainer)bindable).ChooseContent());

        public object State
        {
            get { return GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public ObservableCollection<StateCondition> Conditions { get; } = new ObservableCollection<StateCondition>();

        public StateContainer()
        {
            Conditions.CollectionChanged += (sender, e) => ChooseContent();
        }

        private void ChooseContent()
        {
            // Both sides are compared by their ToString text, so an enum state matches a condition
            // written as its name. The first match wins, and a null State matches a condition
            // whose State is null.
            var condition = Conditions.FirstOrDefault(c => c.State?.ToString() == State?.ToString());
            var content = condition?.Content;
            // Content is reassigned only when the chosen view differs, so the same view is not set
            // again.
            if (Content != content)
            {
                Content = content;
            }
        }
    }
}
