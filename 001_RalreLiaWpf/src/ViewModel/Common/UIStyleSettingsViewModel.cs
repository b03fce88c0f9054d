/*
 * Holds the tunable UI style values that views can bind to. These are named theme brushes and many
 * colour, size and thickness settings, each wrapped in ObservableColor, ObservableInt or
 * ThicknessEditorProperty. Every wrapper is created with its default value when the view model is
 * constructed. The brush dictionary is filled only when InitUIStyleSettingsViewModel is called.
 * All properties are plain auto-properties, so swapping a whole wrapper raises no change
 * notification from this class.
 */
using System.Collections.Generic;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;

namespace RalreLia.Wpf.ViewModel.Common
{
	public class UIStyleSettingsViewModel : ObservableObject
	{
		/// <summary>
		/// Null until InitUIStyleSettingsViewModel runs; keys match the resource names they were
		/// looked up under.
		/// </summary>
		public Dictionary<string, SolidColorBrush> Brushes { get; set; }

		/// <summary>
		/// Each call builds a fresh dictionary and replaces the previous one through the plain
		/// setter, so no property-change notification is raised.
		/// </summary>
		public void InitUIStyleSettingsViewModel()
		{
			// The collection initializer calls Add for each entry, so repeating a key here throws
			// ArgumentException at run time.
			Brushes = new Dictionary<string, SolidColorBrush>
			{
				{ "AccentColorBrush", Core.GetResource<SolidColorBrush>("AccentColorBrush") },
				{ "AccentFocusedColorBrush", Core.GetResource<SolidColorBrush>("AccentFocusedColorBrush") },
				{ "AccentMouseOverColorBrush", Core.GetResource<SolidColorBrush>("AccentMouseOverColorBrush") },
				{ "AccentPressedColorBrush", Core.GetResource<SolidColorBrush>("AccentPressedColorBrush") },
				{ "AlternativeColorBrush", Core.GetResource<SolidColorBrush>("AlternativeColorBrush") },
				{ "BasicColorBrush", Core.GetResource<SolidColorBrush>("BasicColorBrush") },
				{ "BasicSolidColorBrush", Core.GetResource<SolidColorBrush>("BasicSolidColorBrush") },
				{ "ComplementaryColorBrush", Core.GetResource<SolidColorBrush>("ComplementaryColorBrush") },
				{ "IconColorBrush", Core.GetResource<SolidColorBrush>("IconColorBrush") },
				{ "MainColorBrush", Core.GetResource<SolidColorBrush>("MainColorBrush") },
				{ "MarkerColorBrush", Core.GetResource<SolidColorBrush>("MarkerColorBrush") },
				{ "MarkerInvertedColorBrush", Core.GetResource<SolidColorBrush>("MarkerInvertedColorBrush") },
				{ "MarkerMouseOverColorBrush", Core.GetResource<SolidColorBrush>("MarkerMouseOverColorBrush") },
				{ "MouseOverColorBrush", Core.GetResource<SolidColorBrush>("MouseOverColorBrush") },
				{ "PressedColorBrush", Core.GetResource<SolidColorBrush>("PressedColorBrush") },
				{ "PrimaryBackgroundColorBrush", Core.GetResource<SolidColorBrush>("PrimaryBackgroundColorBrush") },
				{ "PrimaryColorBrush", Core.GetResource<SolidColorBrush>("PrimaryColorBrush") },
				{ "PrimaryMouseOverColorBrush", Core.GetResource<SolidColorBrush>("PrimaryMouseOverColorBrush") },
				{ "ReadOnlyBackgroundColorBrush", Core.GetResource<SolidColorBrush>("ReadOnlyBackgroundColorBrush") },
				{ "ReadOnlyBorderColorBrush", Core.GetResource<SolidColorBrush>("ReadOnlyBorderColorBrush") },
				{ "ValidationColorBrush", Core.GetResource<SolidColorBrush>("ValidationColorBrush") },
				{ "BackgroundLightBrush", Core.GetResource<SolidColorBrush>("BackgroundLightBrush") },
				{ "BackgroundVeryLightBrush", Core.GetResource<SolidColorBrush>("BackgroundVeryLightBrush") },
				{ "ForegroundMainBrush", Core.GetResource<SolidColorBrush>("ForegroundMainBrush") },
				{ "ForegroundVeryDarkBrush", Core.GetResource<SolidColorBrush>("ForegroundVeryDarkBrush") },
				{ "ForegroundLightBrush", Core.GetResource<SolidColorBrush>("ForegroundLightBrush") },
				{ "LockedRowBackgroundBrush", Core.GetResource<SolidColorBrush>("LockedRowBackgroundBrush") }
			};
		}


		/// <summary>
		/// ColorConverter parses each string when the object is constructed; a malformed string
		/// throws there, and the result is cast from object to Color.
		/// </summary>
		public ObservableColor WindowChromeForegroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
		public ObservableColor WindowChromeBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF1F497D"));
		/// <summary>
		/// This string has six hex digits, so it is read as RGB with alpha defaulting to FF (fully
		/// opaque). The eight-digit strings around it give alpha first.
		/// </summary>
		public ObservableColor LockedRowBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFC7"));
		public ObservableColor InfoForegroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF00529B"));
		public ObservableColor InfoBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFBDE5F8"));
		public ObservableColor InfoLowForegroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF0D0D0D"));
		public ObservableColor InfoLowBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFF2F2F2"));
		public ObservableColor SuccessForegroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF4F8A10"));
		public ObservableColor SuccessBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFDFF2BF"));
		public ObservableColor WarningForegroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFE46C0A"));
		public ObservableColor WarningBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFEEFB3"));
		public ObservableColor ErrorForegroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFD8000C"));
		public ObservableColor ErrorBackgroundColor { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFD2D2"));

		/// <summary>
		/// Basic button foreground, background and mouse-over foreground are all fully opaque,
		/// since their alpha pair is FF.
		/// </summary>
		public ObservableColor BasicButtonForeground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF000000"));
		public ObservableColor BasicButtonBackground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
		public ObservableColor BasicButtonMouseOverForeground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF000000"));
		/// <summary>
		/// The basic button starts with an icon size of 14 and a font size of 12.
		/// </summary>
		public ObservableInt BasicButtonIconSize { get; set; } = new ObservableInt(14);
		public ObservableInt BasicButtonFontSize { get; set; } = new ObservableInt(12);

		public ObservableColor PrimaryButtonForeground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
		/// <summary>
		/// Alpha CC is 204 of 255, so this background is about 80% opaque and lets what lies behind
		/// show through.
		/// </summary>
		public ObservableColor PrimaryButtonBackground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#CC4F81BD"));

		/// <summary>
		/// Alpha DD is 221 of 255, about 87% opacity; the background below uses CC, about 80%.
		/// </summary>
		public ObservableColor WarningButtonForeground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#DD0D0D0D"));
		public ObservableColor WarningButtonBackground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#CCFFBF00"));

		public ObservableColor DeleteButtonForeground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
		/// <summary>
		/// Alpha 99 is 153 of 255, so this delete background is 60% opaque.
		/// </summary>
		public ObservableColor DeleteButtonBackground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#99C00000"));

		

		/// <summary>
		/// Quick action buttons use 18 for both icon size and font size, larger than the basic
		/// button's 14 and 12.
		/// </summary>
		public ObservableInt QuickActionButtonIconSize { get; set; } = new ObservableInt(18);
		public ObservableInt QuickActionButtonFontSize { get; set; } = new ObservableInt(18);
		public ObservableColor QuickActionButtonForeground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FF000000"));
		public ObservableColor QuickActionButtonBackground { get; set; } = new ObservableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
		/// <summary>
		/// Built with a single argument, unlike the four-argument thicknesses further down.
		/// </summary>
		public ThicknessEditorProperty QuickActionButtonMargin { get; set; } = new ThicknessEditorProperty(1);

		/// <summary>
		/// Navigation pane defaults: zero margin and padding, 12 for item text, 22 for icons, items
		/// at least 40 high and a pane width of 200.
		/// </summary>
		public ThicknessEditorProperty NavItemMargin { get; set; } = new ThicknessEditorProperty(0);
		public ThicknessEditorProperty NavItemPadding { get; set; } = new ThicknessEditorProperty(0);
		public ObservableInt NavItemFontSize { get; set; } = new ObservableInt(12);
		public ObservableInt NavIconFontSize { get; set; } = new ObservableInt(22);
		public ObservableInt NavItemMinHeight { get; set; } = new ObservableInt(40);
		public ObservableInt NavPaneWidth { get; set; } = new ObservableInt(200);

		/// <summary>
		/// Window chrome starts with a zero border and a 34-high header.
		/// </summary>
		public ThicknessEditorProperty MainWindowBorder { get; set; } = new ThicknessEditorProperty(0, 0, 0, 0);
		public ObservableInt MainWindowHeaderHeight { get; set; } = new ObservableInt(34);
		/// <summary>
		/// In C#, a leading zero does not make a literal octal, so 08 is just 8 and 02 is 2.
		/// </summary>
		public ThicknessEditorProperty WindowTextMargin { get; set; } = new ThicknessEditorProperty(12, 08, 02, 08);
		public ThicknessEditorProperty WindowTextPadding { get; set; } = new ThicknessEditorProperty(2, 06, 02, 06);
		public ObservableInt WindowTextFontSize { get; set; } = new ObservableInt(13);

		/// <summary>
		/// The page title uses the same padding and font size as the window text, but with zero in
		/// the second and fourth margin values.
		/// </summary>
		public ThicknessEditorProperty PageTitleTextMargin { get; set; } = new ThicknessEditorProperty(12, 0, 02, 0);
		public ThicknessEditorProperty PageTitleTextPadding { get; set; } = new ThicknessEditorProperty(2, 06, 02, 06);
		public ObservableInt PageTitleTextFontSize { get; set; } = new ObservableInt(13);

		/// <summary>
		/// Field containers start with 2 on all four sides for margin and padding, and with no
		/// border.
		/// </summary>
		public ThicknessEditorProperty FieldContainerMargin { get; set; } = new ThicknessEditorProperty(02, 02, 02, 02);
		public ThicknessEditorProperty FieldContainerPadding { get; set; } = new ThicknessEditorProperty(02, 02, 02, 02);
		public ThicknessEditorProperty FieldContainerBorderThickness { get; set; } = new ThicknessEditorProperty(0);

		/// <summary>
		/// The label's last margin value is 3 and its last padding value is 0, unlike the 2s
		/// elsewhere in the same groups.
		/// </summary>
		public ThicknessEditorProperty FieldLabelMargin { get; set; } = new ThicknessEditorProperty(02, 02, 02, 03);
		public ThicknessEditorProperty FieldLabelPadding { get; set; } = new ThicknessEditorProperty(02, 02, 02, 00);
		public ObservableInt FieldLabelFontSize { get; set; } = new ObservableInt(13);

		/// <summary>
		/// The control's padding of 4 on every side and font size of 14 are larger than the label's
		/// values.
		/// </summary>
		public ThicknessEditorProperty FieldControlMargin { get; set; } = new ThicknessEditorProperty(02, 00, 02, 02);
		public ThicknessEditorProperty FieldControlPadding { get; set; } = new ThicknessEditorProperty(04, 04, 04, 04);
		public ObservableInt FieldControlFontSize { get; set; } = new ObservableInt(14);

		/// <summary>
		/// The horizontal rule's margin is 100 in the first and third positions.
		/// </summary>
		public ThicknessEditorProperty FieldHorizontalRuleMargin { get; set; } = new ThicknessEditorProperty(100, 18, 100, 02);
		public ThicknessEditorProperty FieldHorizontalRulePadding { get; set; } = new ThicknessEditorProperty(68, 0, 02, 02);
		/// <summary>
		/// Only the second value is 1, so the rule gets a one-unit line on a single side.
		/// </summary>
		public ThicknessEditorProperty FieldHorizontalRuleThickness { get; set; } = new ThicknessEditorProperty(0, 1, 0, 0);
	}
}
