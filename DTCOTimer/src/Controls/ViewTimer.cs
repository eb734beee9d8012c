/*
 * Declares bindable properties for a timer view: two colours, a completion fraction and a
 * whole-second count. It has no drawing code of its own, so it only carries values that bindings
 * or styles can set. Unset properties fall back to light gray, light blue, 1.0 and 0.
 * PercentComplete is a float, so a binding source has to supply a float.
 */
using Xamarin.Forms;

namespace DTCOTimer.Controls
{
    public class ViewTimer : View
    {
        public static readonly BindableProperty InsideCircleColorProperty =
           BindableProperty.Create(nameof(InsideCircleColor), typeof(Color), typeof(ViewTimer), Color.LightGray);
        public Color InsideCircleColor
        {
            set { SetValue(InsideCircleColorProperty, value); }
            get { return (Color)GetValue(InsideCircleColorProperty); }
        }

        public static readonly BindableProperty CircleColorProperty =
          BindableProperty.Create(nameof(CircleColor), typeof(Color), typeof(ViewTimer), Color.LightBlue);
        public Color CircleColor
        {
            set { SetValue(CircleColorProperty, value); }
            get { return (Color)GetValue(CircleColorProperty); }
        }

        public static readonly BindableProperty PercentCompleteProperty =
          BindableProperty.Create(nameof(PercentComplete), typeof(float), typeof(ViewTimer), 1.0f);

        public float PercentComplete
        {
            set { SetValue(PercentCompleteProperty, value); }
            get { return (float)GetValue(PercentCompleteProperty); }
        }

        public static readonly BindableProperty SecondsProperty =
          BindableProperty.Create(nameof(Seconds), typeof(int), typeof(ViewTimer), 0);
        
        public int Seconds
        {
            set { SetValue(SecondsProperty, value); }
            get { return (int)GetValue(SecondsProperty); }
        }     
    }
}
