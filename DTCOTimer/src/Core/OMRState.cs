/*
 * Holds one timer state for display: the state value and its message, the ring and fill colours,
 * and seconds left out of a total. Percents turns the seconds into a fraction.
 */
using Xamarin.Forms;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Extensions;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Core
{
    public class OMRState
    {
        public OMRTimerStateEnum State { get; set; }
        public string StatusMessage { get; set; }

        public Color CircleColor { get; set; }
        public Color InsideColor { get; set; }

        public int TotalSeconds { get; set; }
        public int Seconds { get; set; }

        /// <summary>
        /// Percents is computed again on each read, so it always follows the current Seconds and
        /// TotalSeconds.
        /// </summary>
        public float Percents => GetPercents();

        public string TimeDate { get; set; }

        public OMRState()
        {
            State = OMRTimerStateEnum.StopBefore;
            StatusMessage = State.GetLocalized();
            TotalSeconds = Seconds = 0;
            // The default colours come from the application's resource dictionary, so
            // Application.Current must exist and hold both keys, or this throws.
            CircleColor = (Color)Application.Current.Resources[Variables.CircleColorRed];
            InsideColor = (Color)Application.Current.Resources[Variables.CircleInsideColorRed];
        }

        public OMRState(OMRTimerStateEnum state, string msg, int seconds, Color circleColor, Color insideColor)
        {
            State = state;
            StatusMessage = msg;
            // Both counts start equal, so a new state reads Percents 1 until Seconds is lowered;
            // with 0 seconds it reads 0.
            TotalSeconds = Seconds = seconds;
            CircleColor = circleColor;
            InsideColor = insideColor;
        }

        private float GetPercents()
        {
            // Fraction left, from 0 to 1: 30 of 120 seconds gives 0.25. With TotalSeconds 0, as
            // after the default constructor, nothing is left.
            if (TotalSeconds == 0) { return 0f; }
            return (float)Seconds / TotalSeconds;
        }
    }
}
