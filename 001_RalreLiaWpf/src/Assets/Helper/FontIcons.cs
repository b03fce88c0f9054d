/*
 * Turns readable icon names into glyph strings of a bundled icon font and shows them in WPF. Every
 * named icon member passes a glyph name to GetIcon, which looks it up in FontDictionary.Icons and
 * falls back to the "question-square" glyph for names it cannot find. GetIconAsTextBlock pairs the
 * glyph with the embedded font family for use as a control. CreateImageSourceFromName and the two
 * CreateImageSourceFromCode overloads draw the glyph in a chosen colour into a DrawingImage. The
 * font family and typeface are built once in static fields and shared by every call.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalreLia.Shared.Assets;

namespace RalreLia.Wpf.Assets.Helper;

public static class FontIcons
{
    #region Font Configuration

    /// <summary>    
    /// An enumeration to represent the brush choices.     
    /// </summary>     
    public enum BrushColor
    {
        /// <summary>
        /// The BrushColor overload of CreateImageSourceFromCode maps these choices to ARGB hex
        /// strings; Black has no case of its own there and gets the opaque black starting value.
        /// </summary>
        Normal,
        Info,
        Red,
        Amber,
        Black
    }

    /// <summary>
    /// Name of the assembly that holds this class. Static field initializers run in textual order,
    /// so this is set before the font family below builds its resource path from it.
    /// </summary>
    private static string AppName = typeof(FontIcons).Assembly.GetName().Name;

    /// <summary>
    /// Resolves the font through the pack URI scheme. The base points at the running application,
    /// the part before '#' is the resource folder inside the assembly named by AppName, and the
    /// part after '#' is the family name looked up in the font files there. If that folder or
    /// family name stops matching the embedded font, the glyph strings will not render as icons.
    /// </summary>
    private static readonly FontFamily FontAwesomeFontFamily = new(
        new Uri("pack://application:,,,/"),
        $"/{AppName};component/Assets/Fonts/#Font Awesome 6 Pro Regular"
    );

    /// <summary>
    /// Regular style, weight and stretch of the same family. Only the image-drawing path uses it,
    /// because FormattedText takes a Typeface rather than a FontFamily.
    /// </summary>
    private static readonly Typeface FontAwesomeTypeface = new(
        FontAwesomeFontFamily,
        FontStyles.Normal,
        FontWeights.Normal,
        FontStretches.Normal
    );

    #endregion Font Configuration

    #region SubScription - FontIcon Name Properties

    /// <summary>
    /// These four are public static fields, not properties. GetIcon runs once when the class is
    /// first initialized and the stored string is reused. Because they are not readonly, any code
    /// can overwrite them for all later readers.
    /// </summary>
    public static string Preview = GetIcon("eye");
    public static string License = GetIcon("file-certificate");
    public static string Lightning = GetIcon("bolt-lightning");
    public static string Ace = GetIcon("card-spade");

    /// <summary>
    /// From here on every member is an expression-bodied property. GetIcon therefore runs again,
    /// with its trim, lowercase and dictionary lookups, on each read.
    /// </summary>
    public static string Rationalisation => GetIcon("arrows-turn-to-dots");
    public static string Notification => GetIcon("envelope");
    public static string ResetPass => GetIcon("unlock");
    public static string ForceChangePass => GetIcon("exclamation-triangle");
    public static string RemoveUser => GetIcon("user-times");
    public static string RolesAdd => GetIcon("user-plus");
    public static string RemoveRoles => GetIcon("user-minus");
    public static string Enable => GetIcon("user-check");
    public static string Disable => GetIcon("user-slash");

    public static string EditAccount => GetIcon("user-tag");

    public static string AddBlueprintRules => GetIcon("layer-plus");
    public static string RemoveBlueprintRules => GetIcon("layer-minus");
    public static string ToggleOn => GetIcon("toggle-on");
    public static string ToggleOff => GetIcon("toggle-off");

    public static string AllItemsTabIcon => GetIcon("home-alt");

    public static string ColumnSelector => GetIcon("line-columns");

    public static string Clone => GetIcon("clone");
    public static string Timer => GetIcon("timer");
    public static string Table => GetIcon("th");
    public static string AllItems => GetIcon("list");
    public static string MyItems => GetIcon("user-circle");
    public static string Team => GetIcon("users");

    /// <summary>
    /// Several members share a glyph name; for example, Blueprint and AllItems both use "list".
    /// Each is its own entry, so pointing one at another icon leaves the others unchanged.
    /// </summary>
    public static string Blueprint => GetIcon("list");
    public static string BlueprintFolder => GetIcon("folder-open");
    public static string BlueprintTree => GetIcon("sitemap");

    public static string Process => GetIcon("bars");
    public static string SubProcess => GetIcon("list-ul");

    public static string BlockSlot => GetIcon("pause");
    public static string UnblockSlot => GetIcon("play-circle");

    public static string Defects => GetIcon("bug");
    public static string Surveys => GetIcon("poll-people");
    public static string TestSignOffs => GetIcon("vials");

    public static string LoadReport => GetIcon("angle-right");
    public static string LoadAndRunReport => GetIcon("angle-double-right");
    public static string Play => GetIcon("play");

    public static string Public => GetIcon("user-friends");
    public static string Heart => GetIcon("heart");

    public static string Paint => GetIcon("paint-brush");
    public static string Palette => GetIcon("palette");

    public static string Plus => GetIcon("plus");
    public static string Minus => GetIcon("minus");
    public static string Target => GetIcon("crosshairs-simple");
    public static string Add => GetIcon("plus-circle");
    public static string Remove => GetIcon("minus-circle");
    public static string Flag => GetIcon("flag");
    public static string Sort => GetIcon("sort-alpha-down");
    public static string FileSelect => GetIcon("file-plus");

    public static string TextField => GetIcon("italic");
    public static string DropdownField => GetIcon("caret-square-down");
    public static string DateField => GetIcon("calendar-alt");
    public static string NumberField => GetIcon("sort-numeric-up");
    public static string CheckboxField => GetIcon("check-square");

    public static string Email => GetIcon("mail-bulk");
    public static string CustomAction => GetIcon("brackets-curly");
    public static string CustomButton => GetIcon("bullseye-pointer");
    public static string StandardButton => GetIcon("cog");

    public static string RationalisationQueue => GetIcon("tasks");
    public static string Pending => GetIcon("question-circle");
    public static string Rationalised => GetIcon("hand-point-right");
    public static string Rejected => GetIcon("thumbs-down");

    public static string Debug => GetIcon("bug");
    public static string Segments => GetIcon("filter");
    public static string QuestionMark => GetIcon("question-circle");
    public static string Clear => GetIcon("ban");
    public static string Cogs => GetIcon("cogs");
    public static string Info => GetIcon("info-circle");

    /// <summary>
    /// Shares "layer-plus" with AddBlueprintRules and DataminingReportTier, so all three render
    /// identically.
    /// </summary>
    public static string MirrorBlueprint => GetIcon("layer-plus");

    public static string Link => GetIcon("link");
    public static string Unlink => GetIcon("unlink");
    public static string Exclamation => GetIcon("exclamation");
    public static string PowerBi => GetIcon("file-powerpoint");

    public static string DropdownMenu => GetIcon("chevron-square-down");

    public static string GridAdmin => GetIcon("table");

    public static string DetailsAdmin => GetIcon("list-alt");

    public static string TabAdmin => GetIcon("columns");

    public static string CustomFormAdmin => GetIcon("folder");

    public static string CustomFormItem => GetIcon("file-invoice");

    public static string Tasks => GetIcon("tasks");
    public static string Contact => GetIcon("address-book");
    public static string Config => GetIcon("wrench");

    public static string DefaultDashboard => GetIcon("tachometer-alt-fast");
    public static string MyDashboard => GetIcon("user-chart");
    public static string SharedDashboard => GetIcon("tasks");
    public static string PublicDashboard => GetIcon("users-class");
    public static string DashboardDesigner => GetIcon("users-class");

    public static string Select => GetIcon("mouse-pointer");

    public static string SelectAll => GetIcon("expand");
    public static string SelectNone => GetIcon("compress");
    public static string InvertSelect => GetIcon("random");
    public static string FilterBySelect => GetIcon("filter");
    public static string PivotToTable => GetIcon("table");
    public static string PivotToChart => GetIcon("chart-bar");
    public static string PieChart => GetIcon("chart-pie-alt");

    public static string Database => GetIcon("database");

    public static string ParamList => GetIcon("list-ol");

    public static string ExportToExcel => GetIcon("file-excel");
    public static string ExportToCsv => GetIcon("file-csv");
    public static string ToggleGridDetails => GetIcon("sign-in-alt");

    public static string GridGroupColumn => GetIcon("align-left");
    public static string GridUnGroupColumn => GetIcon("align-slash");
    public static string Expand => GetIcon("expand-arrows");
    public static string Collapse => GetIcon("compress-arrows-alt");
    public static string TreeviewCollapseAll => GetIcon("chevron-circle-left");
    public static string TreeviewExpandAll => GetIcon("chevron-circle-right");

    public static string DataminingBackstageButton => GetIcon("tools");
    public static string DataminingRunReport => GetIcon("th");
    public static string DataminingReportTier => GetIcon("layer-plus");
    public static string DataminingSelfScheduleTier => GetIcon("calendar-alt");
    public static string DataminingReadinessTier => GetIcon("clipboard-check");
    public static string DataminingExpressionColumn => GetIcon("drafting-compass");

    public static string DatabaseSearch => GetIcon("database");
    public static string DatabaseIdSearch => GetIcon("list-ol");
    public static string DatabaseNameSearch => GetIcon("th-list");

    public static string HistoryReport => GetIcon("clock");

    public static string NewReport => GetIcon("file-invoice");
    public static string Reports => GetIcon("chart-bar");

    public static string Code => GetIcon("code");
    public static string Sync => GetIcon("sync");
    public static string Key => GetIcon("key");
    public static string NewProject => GetIcon("folder-plus");
    public static string Upload => GetIcon("upload");
    public static string Download => GetIcon("download");

    public static string DataMiningReport => GetIcon("list-alt");
    public static string SplitViewReport => GetIcon("bring-forward");
    public static string ProjectionReport => GetIcon("chart-line");

    public static string Tools => GetIcon("tools");
    public static string GridTools => GetIcon("cog");
    public static string GridSelect => GetIcon("expand");
    public static string Search => GetIcon("search");
    public static string ReloadLastGrid => GetIcon("repeat");
    public static string ClearAndReload => GetIcon("recycle");
    public static string Attachment => GetIcon("paperclip");
    public static string FastForward => GetIcon("fast-forward");
    public static string NewItem => GetIcon("plus-octagon");
    public static string Reload => GetIcon("redo");
    public static string UpdateSlot => GetIcon("calendar-edit");
    public static string Delete => GetIcon("trash");
    public static string Replace => GetIcon("rotate");
    public static string Import => GetIcon("file-upload");
    public static string Export => GetIcon("file-download");
    public static string Undelete => GetIcon("undo");

    public static string NewNote => GetIcon("comment-alt-lines");
    public static string SiteMap => GetIcon("sitemap");

    public static string Show => GetIcon("eye");
    public static string Hide => GetIcon("eye-slash");

    public static string BlueprintHide => GetIcon("eye-slash");
    public static string BlueprintAll => GetIcon("ball-pile");
    public static string BlueprintLinks => GetIcon("link");
    public static string BlueprintUnique => GetIcon("dot-circle");
    public static string Undo => GetIcon("undo");
    public static string ResetGridLayout => GetIcon("border-none");

    public static string PickMigrationSlot => GetIcon("calendar-day");
    public static string AutoScheduleMigrationSlot => GetIcon("calendar-star");
    public static string ClearMigrationSlot => GetIcon("calendar-minus");

    public static string OpenPopOut => GetIcon("external-link");
    public static string DetailsPopOut => GetIcon("external-link-square");

    public static string Save => GetIcon("save");
    public static string CancelChanges => GetIcon("ban"); 

    public static string CrossProject => GetIcon("hand-holding-hand");
    public static string CrossProjectShare => GetIcon("share");
    public static string CrossProjectRemove => GetIcon("share");

    public static string CloneNew => GetIcon("clone");
    public static string Edit => GetIcon("pencil");
    public static string Copy => GetIcon("copy");
    public static string Paste => GetIcon("paste");
    public static string Share => GetIcon("share-square");
    public static string Lock => GetIcon("lock");
    public static string Unlock => GetIcon("lock-open");

    /// <summary>
    /// Archive and Unarchive use the same glyph names as Hide and Show, so they look the same on
    /// screen.
    /// </summary>
    public static string Archive => GetIcon("eye-slash");
    public static string Unarchive => GetIcon("eye");

    public static string DependencyOn => GetIcon("level-down-alt");
    public static string DependencyOf => GetIcon("level-up-alt");
    public static string DeploymentUnits => GetIcon("truck");
    public static string PreviewChanges => GetIcon("eye");

    public static string RealtimeUpdateService => GetIcon("folder-upload");

    public static string HamburgerMenu => GetIcon("bars");
    public static string Drag => GetIcon("arrows-up-down-left-right");
    public static string Ok => GetIcon("check");

    public static string Visible => GetIcon("eye");
    public static string NotVisible => GetIcon("eye-slash");

    public static string QuickActions => GetIcon("bolt");
    public static string ArrowUp => GetIcon("arrow-up");
    public static string ArrowDown => GetIcon("arrow-down");
    public static string ArrowLeft => GetIcon("arrow-left");
    public static string ArrowRight => GetIcon("arrow-right");
    public static string ArrowCross => GetIcon("shuffle");
    public static string ArrowSquareUp => GetIcon("chevron-square-up");
    public static string ArrowSquareDown => GetIcon("chevron-square-down");
    public static string ArrowSquareLeft => GetIcon("chevron-square-left");
    public static string ArrowSquareRight => GetIcon("chevron-square-right");

    public static string GuidedTour => GetIcon("car-side");
    public static string AngleLeft => GetIcon("angle-left");
    public static string AngleRight => GetIcon("angle-right");
    public static string AngleUp => GetIcon("angle-up");
    public static string AngleDown => GetIcon("angle-down");
    public static string AngleDoubleLeft => GetIcon("angle-double-left");
    public static string AngleDoubleDown => GetIcon("angle-double-down");

    public static string SplitGridViewHorizontal => GetIcon("window");
    public static string SplitGridViewVertical => GetIcon("window-maximize");
    public static string ThinArrowUp => GetIcon("long-arrow-up");
    public static string SpellCheck => GetIcon("check-double");
    public static string Script => GetIcon("scroll");
    public static string Calendar => GetIcon("calendar-alt");
    public static string Check => GetIcon("check");
    public static string CheckCheck => GetIcon("check-double");
    public static string Normalise => GetIcon("spell-check");

    public static string Close => GetIcon("times-square");
    public static string CloseNoBox => GetIcon("times");

    public static string PendingQueue => GetIcon("list-alt");
    public static string PendingPending => GetIcon("layer-group");
    public static string PendingSuperseded => GetIcon("level-up");
    public static string PendingRejected => GetIcon("thumbs-down");
    public static string PendingAccepted => GetIcon("thumbs-up");
    public static string PendingUnRejected => GetIcon("trash-undo");

    public static string StatusHeader => GetIcon("fast-forward");
    public static string StatusInactive => GetIcon("stop");
    public static string StatusInProgress => GetIcon("play");
    public static string StatusOnHold => GetIcon("pause");
    public static string StatusReady => GetIcon("check");
    public static string StatusOutOfScope => GetIcon("times");

    public static string SupersededHighest => GetIcon("sort-numeric-up-alt");

    public static string TestSignOffLink => GetIcon("link");

    public static string Clean => GetIcon("broom");

    public static string DayOfWeek => GetIcon("calendar-day");

    public static string MicoUpdateService => GetIcon("folder-upload");
    public static string Tags => GetIcon("tags");

    #endregion SubScription - FontIcon Name Properties

    #region Library

    /// <summary>     
    /// Gets the string value according to the given icon name in the FontDictionary.     
    /// </summary>     
    /// <param name="iconName">The icon name.</param>     
    /// <returns>Return the font icon name, return [question-square] if not found.</returns>     
    public static string GetIcon(string iconName)
    {
        // A null, empty or whitespace name gets the same placeholder as an unknown name. This line
        // and the fallback below both rely on "question-square" being a key in
        // FontDictionary.Icons.
        if (string.IsNullOrWhiteSpace(iconName))
            return FontDictionary.Icons["question-square"];

        // Lookups use the trimmed, lowercased text, so " Eye " and "EYE" are both looked up as
        // "eye".
        iconName = iconName.Trim().ToLower();

        // A name that is not a key is next compared against the stored glyph strings. A caller
        // that passes a glyph string the dictionary holds, after the same trim and lowercase, gets
        // that string back unchanged instead of the placeholder.
        if (!FontDictionary.Icons.ContainsKey(iconName))
        {
            if (!FontDictionary.Icons.ContainsValue(iconName))
                return FontDictionary.Icons["question-square"];

            return iconName;
        }

        // The usual path: an existing key such as "eye" returns its stored glyph string. That
        // string shows as the icon only when drawn with the icon font.
        return FontDictionary.Icons[iconName];
    }


    /// <summary>
    /// Builds a new TextBlock on every call, since a WPF element can sit under only one parent. It
    /// sets only Text and FontFamily, so size, colour and weight come from the TextBlock defaults
    /// or inherited styles. Like any WPF element, it must be created on the UI thread.
    /// </summary>
    public static TextBlock GetIconAsTextBlock(string icon)
    {
        return new TextBlock
        {
            Text = GetIcon(icon),
            FontFamily = FontAwesomeFontFamily
        };
    }

    /// <summary>
    /// Resolves the name through GetIcon first, so an unknown name draws the "question-square"
    /// placeholder instead of failing. The glyph then goes to the BrushColor overload, which picks
    /// the hex colour.
    /// </summary>
    public static ImageSource CreateImageSourceFromName(string iconName, BrushColor color, double emSize = 100)
    {
        var s = GetIcon(iconName);
        return CreateImageSourceFromCode(s, color, emSize);
    }

    //convert string code with color to imagesource
    public static ImageSource CreateImageSourceFromCode(string charIcon, string colorHex, double emSize = 100)
    {
        // BrushConverter parses colour strings such as "#FF0099BC", read as alpha, red, green and
        // blue bytes. A string it cannot parse makes the conversion throw, and the cast expects a
        // solid colour brush as the result.
        var brush = (SolidColorBrush)new BrushConverter().ConvertFrom(colorHex);
        // emSize is the font size in device-independent units. The drawing is vector content, so
        // an Image showing it can scale it to any size.
        var visual = new DrawingVisual();
        // The drawing context has to be closed, here by the using block, before visual.Drawing
        // holds the rendered text; reading visual.Drawing inside the block would miss it.
        using (var context = visual.RenderOpen())
        {
            // With TextAlignment.Center, the origin point marks the horizontal centre of the text,
            // so the glyph extends to both sides of x = 0. DrawingImage takes its size from the
            // drawing's bounds, so the image still covers the whole glyph.
            context.DrawText(
                new FormattedText(
                    charIcon,
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    FontAwesomeTypeface,
                    emSize,
                    brush
                )
                {
                    TextAlignment = TextAlignment.Center
                },
                new Point(0, 0)
            );
        }

        // The DrawingImage wraps the vector drawing, so the icon stays sharp at any scale. It is
        // not frozen here, so it stays tied to the thread that created it.
        return new DrawingImage(visual.Drawing);
    }

    //convert string code with color to imagesource
    public static ImageSource CreateImageSourceFromCode(string charIcon, BrushColor color, double emSize = 100)
    {
        // Opaque black is the starting value. It is kept for BrushColor.Black and for any value
        // the switch does not list, such as an integer cast to the enum that falls outside its
        // members.
        var colorHex = "#FF000000";
        switch (color)
        {
            case BrushColor.Normal:
                colorHex = "#FF0099BC"; // cyan colour
                break;
            case BrushColor.Info:
                colorHex = "#FFD3D3D3"; // light grey colour 
                break;
            // Like the other cases, Amber and Red use FF as the alpha byte, so every colour is
            // fully opaque.
            case BrushColor.Amber:
                colorHex = "#FFFFBF00";
                break;
            case BrushColor.Red:
                colorHex = "#FFFF0000";
                break;
        }

        // The overloads differ only in how the colour is given; the actual drawing always happens
        // in the hex-string overload.
        return CreateImageSourceFromCode(charIcon, colorHex, emSize);
    }

    #endregion Library
}
