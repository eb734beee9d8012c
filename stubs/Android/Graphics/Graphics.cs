// Stand-in for android.graphics as the countdown ring draws with it: Color, Paint, Canvas and
// RectF. There is no screen, so the Canvas draws nothing; the host reads the ring's values from
// its view instead.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color White => new Color(255, 255, 255, 255);

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color(red, green, blue, alpha);
        }

        /// <summary>Parses "#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                throw new ArgumentException("Unknown color " + colorString);
            }
            uint value = uint.Parse(hex, NumberStyles.HexNumber);
            int alpha = hex.Length == 8 ? (int)(value >> 24) : 255;
            return new Color((int)(value >> 16) & 0xFF, (int)(value >> 8) & 0xFF, (int)value & 0xFF, alpha);
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1
    }

    public class Paint
    {
        public Paint(PaintFlags flags)
        {
        }

        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; }
        public Style CurrentStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style)
        {
            CurrentStyle = style;
        }

        public sealed class Style
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();

            private Style()
            {
            }
        }
    }

    public class RectF
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
    }

    public class Canvas
    {
        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }
    }
}
