// Stand-in for android.view.View as the countdown ring uses it, and GravityFlags. Invalidate
// schedules a redraw on the UI thread, which measures the view once and calls Draw with a Canvas.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class View
    {
        private bool _invalidated;
        private bool _measured;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public int MinimumWidth { get; private set; }
        public int MinimumHeight { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int PaddingLeft { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingBottom { get; set; }
        /// <summary>
        /// Views here skip Draw until SetWillNotDraw(false) is called, while Android sets this flag
        /// by default only on ViewGroup.
        /// </summary>
        public bool WillNotDraw { get; private set; } = true;

        public void SetWillNotDraw(bool willNotDraw)
        {
            WillNotDraw = willNotDraw;
        }

        public void SetMinimumWidth(int minWidth)
        {
            MinimumWidth = minWidth;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        public void Invalidate()
        {
            if (_invalidated)
            {
                return;
            }
            _invalidated = true;
            UiThread.Post(() =>
            {
                _invalidated = false;
                // Unlike Android, measuring runs only once, with zero specs, and its size becomes
                // Width and Height without a layout pass.
                if (!_measured)
                {
                    OnMeasure(0, 0);
                    Width = MeasuredWidth;
                    Height = MeasuredHeight;
                    _measured = true;
                }
                if (!WillNotDraw)
                {
                    Draw(new Canvas());
                }
            });
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MinimumWidth, MinimumHeight);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 0x11,
        Top = 0x30,
        Bottom = 0x50,
        Left = 0x03,
        Right = 0x05
    }
}
