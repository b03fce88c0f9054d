/*
 * Lists font choices for email text, with Default as 0. The Description attributes give the spaced
 * names of multi-word fonts, such as Times New Roman.
 */
using System.ComponentModel;

namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum FontFamilies
    {
        Default,
        Arial,
        Verdana,
        Tahoma,
        [Description("Trebuchet MS")]
        TrebuchetMS,
        Helvetica,
        [Description("Times New Roman")]
        TimesNewRoman,
        Georgia,
        [Description("Courier New")]
        CourierNew,
        Lucida
    }
}
