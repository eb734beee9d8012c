/*
 * Selectable languages, each with an English display name. The values run implicitly from DE (0)
 * to SV (18) in declared order, not alphabetical order, so reordering members changes their stored
 * numbers.
 */
using DTCOTimer.Core.Attributes;

namespace DTCOTimer.Core.Enums
{
    public enum LanguagesEnum
    {
        /// <summary>
        /// DE is 0, so a default-initialized value of this enum means German.
        /// </summary>
        [EnumDescription(Text = "German")]
        DE,

        [EnumDescription(Text = "Bulgarian")]
        BG,

        [EnumDescription(Text = "Croatian")]
        HR,

        [EnumDescription(Text = "Hungarian")]
        HU,

        [EnumDescription(Text = "Czech")]
        CS,

        [EnumDescription(Text = "Spanish")]
        ES,

        [EnumDescription(Text = "French")]
        FR,

        [EnumDescription(Text = "English")]
        UK,

        [EnumDescription(Text = "Dutch")]
        NL,

        [EnumDescription(Text = "Italian")]
        IT,

        [EnumDescription(Text = "Polish")]
        PL,

        [EnumDescription(Text = "Portuguese")]
        PT,

        [EnumDescription(Text = "Romanian")]
        RO,

        [EnumDescription(Text = "Norwegian")]
        NO,
        [EnumDescription(Text = "Russian")]
        RU,
        [EnumDescription(Text = "Slovenian")]
        SL,
        [EnumDescription(Text = "Slovak")]
        SK,
        [EnumDescription(Text = "Serbian")]
        SR,
        [EnumDescription(Text = "Swedish")]
        SV,

    }
}
