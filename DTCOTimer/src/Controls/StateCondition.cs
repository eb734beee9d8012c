/*
 * A view that pairs a State value with one child Content view, set directly as its XAML child.
 */
namespace DTCOTimer.Controls
{
    [Xamarin.Forms.ContentProperty("Content")]  
    public class StateCondition : Xamarin.Forms.View
    {
        public object State { get; set; }

        public Xamarin.Forms.View Content { get; set; }
    }
}
