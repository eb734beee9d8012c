/*
 * Renders the shared ViewTimer element on Android with a CircleTimerViewDroid. The native view is
 * created once, when no control exists yet, and is then filled from the element. After that, every
 * element property change pushes all four values again and forces a redraw.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using DTCOTimer.Controls;
using DTCOTimer.Droid.Core.GraphTimer.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DTCOTimer.Droid.Core.GraphTimer.Renderers
{
    public class ViewRendererDroid : ViewRenderer<ViewTimer, CircleTimerViewDroid>
    {
        
        Context _context;
        CircleTimerViewDroid _nativeView;
        
        public ViewRendererDroid(Context context) : base(context)
        {
            _context = context;
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ViewTimer> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                ViewTimer view = Element;
                _nativeView = new CircleTimerViewDroid(_context);
                
                // With no element, a full circle is drawn in white with the label GO.
                if (view == null)
                {
                    _nativeView.Init(1f, "GO", Android.Graphics.Color.White, Android.Graphics.Color.White);
                }
                else
                {                

                    // PercentComplete is passed as a fraction, and Init multiplies it by 100
                    // before the arc sweep is computed, so 0.25 gives a sweep of -90 degrees, a
                    // quarter arc.
                    _nativeView.Init(view.PercentComplete, view.Seconds.ToString(), view.CircleColor.ToAndroid(), view.InsideCircleColor.ToAndroid());
                }
             
                SetNativeControl(_nativeView);
            }


        }

      

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var view = Element;

            if (view!=null)
            {
                _nativeView.Init(view.PercentComplete, view.Seconds.ToString(), view.CircleColor.ToAndroid(), view.InsideCircleColor.ToAndroid());
                // Init only stores the values, so without Invalidate the old drawing would stay on
                // screen until something else caused a redraw.
                _nativeView.Invalidate();
            }  

            base.OnElementPropertyChanged(sender, e);

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _nativeView = null;
            }
            base.Dispose(disposing);
        }
    }
}
