using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace DTCOTimer.Droid.Core.GraphTimer.Controls
{
    /// <summary>
    /// Native view for the countdown ring: an outer outline, a filled inner disc, a track ring and
    /// a progress arc, with the seconds text drawn on top.
    /// </summary>
    public class CircleTimerViewDroid : View
    {
        Color _backColor = Color.ParseColor("#b9b9b9");
        Color _outColor = Color.ParseColor("#d0d0d0");
        Color _insideColor;
        Color _circleColor;


        int _diameter = DIAMETER;
        const int DIAMETER = 300;
        int _lineWidth = 30;
        float _fontSize;
        float _percentComplete = 1f;

        string _seconds = "GO";


        public CircleTimerViewDroid(Context context) : base(context)
        {
            // we need to call this so that onDraw is called
            SetWillNotDraw(false);

            var dispMetWidthPix = this.Resources.DisplayMetrics.WidthPixels;
            var dispMetHeightPix = this.Resources.DisplayMetrics.HeightPixels;
            var dispMetMinPix = Math.Min(dispMetWidthPix, dispMetHeightPix);



            // Diameter is three quarters of the shorter screen side; for a 1080x1920 screen that
            // is 1080/4*3 = 810 px, giving a font of 324 and a line width of 47.
            _diameter = (dispMetMinPix / 4) * 3;           
            _fontSize = _diameter / 2.5f;
            _lineWidth = _diameter / 17;
            // The minimum size keeps layouts from shrinking the view below the ring it draws.
            this.SetMinimumWidth(_diameter);
            this.SetMinimumHeight(_diameter);
          
        }


        public void Init(float percentComplete, string sec, Android.Graphics.Color circleColor, Android.Graphics.Color insideColor)
        {

            // Callers pass a fraction from 0 to 1, stored here as 0 to 100 so the sweep is 3.6
            // degrees per percent.
            _percentComplete = percentComplete * 100f;
            _insideColor = insideColor;
            _circleColor = circleColor;
            _seconds = sec;
           
            
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            

            // The stroke is centred on the circle's edge, so half a line width spills out on each
            // side; adding a full line width leaves room for it.
            int size = _diameter + _lineWidth;
                        
            int width = size + this.PaddingLeft + this.PaddingRight;
            int height = size + this.PaddingTop + this.PaddingBottom;
            this.SetMeasuredDimension(width, height);
        }

        public override void Draw(Canvas canvas)
        {
            // Width and height halves give the centre; the canvas is already in the view's own
            // coordinates, so the view's offset within its parent is not added.
            float x = this.Width / 2;
            float y = this.Height / 2;


            DrawGraph(canvas, x, y);
            DrawText(canvas, _seconds, x, y);
        }

        void DrawGraph(Canvas canvas, float x, float y)
        {


            int circleRadius = _diameter / 2;

            // create the outline first
            Paint paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = _outColor;
            paint.StrokeWidth = _lineWidth;
            paint.SetStyle(Paint.Style.Stroke);


            canvas.DrawCircle(x, y, circleRadius, paint); //	xy 	Coordinates of the center
            // The inner circles sit one line width inside the outline so the two rings don't
            // overlap.
            circleRadius -= _lineWidth;

            paint = new Paint(PaintFlags.AntiAlias);
            paint.SetStyle(Paint.Style.Fill);
            paint.Color = _insideColor;


            canvas.DrawCircle(x, y, circleRadius, paint); // xy  	Coordinates of the center

            paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = _backColor;
            paint.StrokeWidth = _lineWidth;
            paint.SetStyle(Paint.Style.Stroke);


            canvas.DrawCircle(x, y, circleRadius, paint); // xy  	Coordinates of the center

            /// тут рисуем прогресс
            paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = _circleColor;
            paint.StrokeWidth = _lineWidth;
            paint.SetStyle(Paint.Style.Stroke);


            // start we always started at the top
            float startAngle = -90; // 12 o'clock
            // and now we subtract from the top (counter clockwise)
            float sweepAngle = (-3.6f) * _percentComplete;

            // draw the arc from -90 deg (top) at a negative direction of the percent to complete (counter-clockwise)
            canvas.DrawArc(new RectF(x - circleRadius, y - circleRadius, x + circleRadius, y + circleRadius), startAngle, sweepAngle, false, paint);
        }

        private void DrawText(Canvas canvas, string text, float x, float y)
        {
            Paint paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = Color.White;
            paint.SetStyle(Paint.Style.Fill);
            paint.TextSize = _fontSize;

           // Two-character text is shifted left by half the font size and anything else by a
           // quarter, as a rough centring.
           var textShiftDivisor = text.Length == 2 ? 2 : 4;

            var textX = x - (_fontSize / textShiftDivisor) - 5;
            // Moving down by a third of the font size brings the baseline near the vertical
            // centre.
            var textY = y + (_fontSize / 3);


            canvas.DrawText(text, textX, textY, paint);
        }


    }
}
