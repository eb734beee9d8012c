/*
 * Builds the list of languages offered to the user, where each LanguageItem pairs an enum code, a
 * title from that code's description, a flag image name and a CultureInfo. GetLangCollection
 * creates a new ObservableCollection with new items on every call, so a selection made on one list
 * does not carry into the next. Only the UK entry starts selected. IsSelected is the single
 * property routed through the Bindable base's Get/Set; the rest are plain auto-properties set once
 * here.
 */
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Extensions;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace DTCOTimer.Core.Utils
{
    /// <summary>
    /// Holds no fields and its only member is static, so nothing has to be set up before calling
    /// it.
    /// </summary>
    public class LanguagesFactory
    {
        /// <summary>
        /// Returns 19 items in the listed order, which is not alphabetical by code (HU comes before
        /// HR, SL before SK); a view bound to this collection shows that order unless something
        /// sorts it.
        /// </summary>
        public static ObservableCollection<LanguageItem> GetLangCollection()
        {
            // Every CultureInfo is constructed while the collection is built, so an unknown
            // culture name would throw CultureNotFoundException here on each call rather than
            // later when a language is picked.
            ObservableCollection<LanguageItem> langs = new ObservableCollection<LanguageItem>()
            {
                new LanguageItem
                {
                    // Code is the enum member name and Image is derived from it, e.g.
                    // LanguagesEnum.BG gives Code "BG" and Image "flag_BG.png"; Title comes from
                    // the GetDescription extension, not from ToString.
                    Title = LanguagesEnum.BG.GetDescription(),
                    Code = LanguagesEnum.BG.ToString(),
                    Image = $"flag_{LanguagesEnum.BG.ToString()}.png",
                    Culture = new CultureInfo("bg")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.CS.GetDescription(),
                    Code = LanguagesEnum.CS.ToString(),
                    Image = $"flag_{LanguagesEnum.CS.ToString()}.png",
                    Culture = new CultureInfo("cs")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.DE.GetDescription(),
                    Code = LanguagesEnum.DE.ToString(),
                    Image = $"flag_{LanguagesEnum.DE.ToString()}.png",
                    Culture = new CultureInfo("de")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.ES.GetDescription(),
                    Code = LanguagesEnum.ES.ToString(),
                    Image = $"flag_{LanguagesEnum.ES.ToString()}.png",
                    Culture = new CultureInfo("es")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.FR.GetDescription(),
                    Code = LanguagesEnum.FR.ToString(),
                    Image = $"flag_{LanguagesEnum.FR.ToString()}.png",
                    Culture = new CultureInfo("fr")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.HU.GetDescription(),
                    Code = LanguagesEnum.HU.ToString(),
                    Image = $"flag_{LanguagesEnum.HU.ToString()}.png",
                    Culture = new CultureInfo("hu")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.HR.GetDescription(),
                    Code = LanguagesEnum.HR.ToString(),
                    Image = $"flag_{LanguagesEnum.HR.ToString()}.png",
                    Culture = new CultureInfo("hr")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.IT.GetDescription(),
                    Code = LanguagesEnum.IT.ToString(),
                    Image = $"flag_{LanguagesEnum.IT.ToString()}.png",
                    Culture = new CultureInfo("it")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.NL.GetDescription(),
                    Code = LanguagesEnum.NL.ToString(),
                    Image = $"flag_{LanguagesEnum.NL.ToString()}.png",
                    Culture = new CultureInfo("nl")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.NO.GetDescription(),
                    Code = LanguagesEnum.NO.ToString(),
                    Image = $"flag_{LanguagesEnum.NO.ToString()}.png",
                    Culture = new CultureInfo("nb")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.PL.GetDescription(),
                    Code = LanguagesEnum.PL.ToString(),
                    Image = $"flag_{LanguagesEnum.PL.ToString()}.png",
                    Culture = new CultureInfo("pl")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.PT.GetDescription(),
                    Code = LanguagesEnum.PT.ToString(),
                    Image = $"flag_{LanguagesEnum.PT.ToString()}.png",
                    Culture = new CultureInfo("pt")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.RO.GetDescription(),
                    Code = LanguagesEnum.RO.ToString(),
                    Image = $"flag_{LanguagesEnum.RO.ToString()}.png",
                    Culture = new CultureInfo("ro")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.RU.GetDescription(),
                    Code = LanguagesEnum.RU.ToString(),
                    Image = $"flag_{LanguagesEnum.RU.ToString()}.png",
                    Culture = new CultureInfo("ru")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.SL.GetDescription(),
                    Code = LanguagesEnum.SL.ToString(),
                    Image = $"flag_{LanguagesEnum.SL.ToString()}.png",
                    Culture = new CultureInfo("sl")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.SK.GetDescription(),
                    Code = LanguagesEnum.SK.ToString(),
                    Image = $"flag_{LanguagesEnum.SK.ToString()}.png",
                    Culture = new CultureInfo("sk")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.SR.GetDescription(),
                    Code = LanguagesEnum.SR.ToString(),
                    Image = $"flag_{LanguagesEnum.SR.ToString()}.png",
                    Culture = new CultureInfo("sr")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.SV.GetDescription(),
                    Code = LanguagesEnum.SV.ToString(),
                    Image = $"flag_{LanguagesEnum.SV.ToString()}.png",
                    Culture = new CultureInfo("sv")
                },
                new LanguageItem
                {
                    Title = LanguagesEnum.UK.GetDescription(),
                    Code = LanguagesEnum.UK.ToString(),
                    Image = $"flag_{LanguagesEnum.UK.ToString()}.png",
                    Culture = new CultureInfo("en"),
                    IsSelected = true
                }
            };

            // The UK item is the only one with IsSelected set, so on a fresh list the selected
            // entry is the one with the en culture.
            return langs;
        }

    }

    /// <summary>
    /// A language entry for display and selection; its four plain properties are filled by the
    /// factory's object initialisers and are not changed there afterwards.
    /// </summary>
    public class LanguageItem : Bindable
    {
        public string Title { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// The culture to apply for this entry; its name does not always match Code, since NO uses
        /// nb and UK uses en, so the culture must be read from here rather than built from Code.
        /// </summary>
        public CultureInfo Culture { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Read and written through the inherited Get/Set, with false passed to Get; it is the only
        /// property of this class that goes through the Bindable base.
        /// </summary>
        public bool IsSelected
        {
            get => Get(false);
            set => Set(value);
        }
    }
}
