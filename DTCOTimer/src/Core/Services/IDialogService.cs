using System;
using DTCOTimer.Core.Utils;
using Xamarin.Forms;

namespace DTCOTimer.Core.Services
{
    /// <summary>
    /// Dialog which shows alert
    /// </summary>
    public class DialogAlertInfo
    {
        /// <summary>
        /// Plain data carriers that call nothing themselves. Unset members stay null and flags stay
        /// false.
        /// </summary>
        public string Title { get; set; }
        public string Message { get; set; }
        public string Cancel { get; set; }

        public Action OnCompleted { get; set; }
    }

    /// <summary>
    /// Dialog which show text entry
    /// </summary>
    public class DialogEntryInfo
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Placeholder { get; set; }
        public string Cancel { get; set; }
        public string Ok { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Both callbacks are settable delegates and may be left null.
        /// </summary>
        public Action<string> OnCompleted { get; set; }
        public Action OnCancelled { get; set; }
    }

    /// <summary>
    /// Dialog which show sheet (list of items) with selection
    /// </summary>
    public class DialogSheetInfo
    {
        public string Title { get; set; }
        public string Cancel { get; set; }
        public string Destruction { get; set; }
        /// <summary>
        /// Choices are bare strings, so a string passed to OnCompleted can only identify an item by
        /// its text. Duplicate labels cannot be told apart.
        /// </summary>
        public string[] Items { get; set; }
        public Action<string> OnCompleted { get; set; }
    }

    /// <summary>
    /// Dialog which show question
    /// </summary>
    public class DialogQuestionInfo
    {
        public string Title { get; set; }
        public string Question { get; set; }
        public string Positive { get; set; }
        public string Negative { get; set; }
        public Action<bool> OnCompleted { get; set; }
    }

    /// <summary>
    /// Dialog which show toast on page
    /// </summary>
    public class DialogToastInfo
    {
        public string Text { get; set; }
        /// <summary>
        /// Both flags default to false when left unset.
        /// </summary>
        public bool IsLongTime { get; set; }
        public bool IsCenter { get; set; }
    }

}
