// Stand-in for Telerik UI for WPF, written from this program's calls: buttons, drop-down and
// split buttons, toggle switches, glyphs and callouts, built on WPF's buttons and popups.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Builds the few control templates the stand-in needs from XAML text, each once; the prefix g
    /// names the grid types of this assembly.
    /// </summary>
    internal static class TemplateFactory
    {
        private static readonly System.Collections.Generic.Dictionary<string, ControlTemplate> Parsed = new();

        public static ControlTemplate Parse(string xaml)
        {
            if (!Parsed.TryGetValue(xaml, out var template))
            {
                var context = new ParserContext();
                context.XmlnsDictionary.Add(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                context.XmlnsDictionary.Add("g", "clr-namespace:Telerik.Windows.Controls.GridView;assembly=" + typeof(TemplateFactory).Assembly.GetName().Name);
                template = (ControlTemplate)XamlReader.Parse(xaml, context);
                Parsed[xaml] = template;
            }

            return template;
        }
    }

    /// <summary>
    /// This stub adds nothing to WPF's Button, unlike Telerik's RadButton, which adds its own look
    /// and properties such as CornerRadius.
    /// </summary>
    public class RadButton : Button
    {
    }

    /// <summary>A button that can show a geometry before its content.</summary>
    public class RadPathButton : RadButton
    {
        public static readonly DependencyProperty PathGeometryProperty =
            DependencyProperty.Register(nameof(PathGeometry), typeof(Geometry), typeof(RadPathButton), new PropertyMetadata(null, OnPathGeometryChanged));

        private object _userContent;

        /// <summary>
        /// In this stub CornerRadius is a plain property that nothing reads; in Telerik it is a
        /// dependency property that rounds the button's border.
        /// </summary>
        public CornerRadius CornerRadius { get; set; }

        public Geometry PathGeometry
        {
            get => (Geometry)GetValue(PathGeometryProperty);
            set => SetValue(PathGeometryProperty, value);
        }

        private static void OnPathGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadPathButton)d;
            if (e.NewValue is not Geometry geometry)
            {
                return;
            }

            button._userContent ??= button.Content;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var path = new System.Windows.Shapes.Path { Data = geometry, Stretch = Stretch.Uniform, Width = 12, Height = 12, Margin = new Thickness(0, 0, 4, 0) };
            path.SetBinding(System.Windows.Shapes.Shape.FillProperty, new System.Windows.Data.Binding(nameof(Foreground)) { Source = button });
            panel.Children.Add(path);
            if (button._userContent != null)
            {
                panel.Children.Add(new ContentPresenter { Content = button._userContent });
            }

            button.Content = panel;
        }
    }

    /// <summary>A link-styled button that opens NavigateUri with the shell when clicked.</summary>
    public class RadHyperlinkButton : RadButton
    {
        public static readonly DependencyProperty NavigateUriProperty =
            DependencyProperty.Register(nameof(NavigateUri), typeof(Uri), typeof(RadHyperlinkButton), new PropertyMetadata(null));

        public RadHyperlinkButton()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"ButtonBase\"><TextBlock Cursor=\"Hand\" Foreground=\"Blue\" TextDecorations=\"Underline\">"
                + "<ContentPresenter RecognizesAccessKey=\"False\"/></TextBlock></ControlTemplate>");
        }

        public Uri NavigateUri
        {
            get => (Uri)GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (NavigateUri != null)
            {
                Process.Start(new ProcessStartInfo(NavigateUri.OriginalString) { UseShellExecute = true });
            }
        }
    }

    /// <summary>A toggle that shows CheckedContent or UncheckedContent beside its content.</summary>
    public class RadToggleSwitchButton : ToggleButton
    {
        public static readonly DependencyProperty CheckedContentProperty =
            DependencyProperty.Register(nameof(CheckedContent), typeof(object), typeof(RadToggleSwitchButton), new PropertyMetadata(null));

        public static readonly DependencyProperty UncheckedContentProperty =
            DependencyProperty.Register(nameof(UncheckedContent), typeof(object), typeof(RadToggleSwitchButton), new PropertyMetadata(null));

        /// <summary>
        /// This stub draws a check box beside the state text and the content, unlike Telerik's,
        /// which draws a sliding switch track and thumb.
        /// </summary>
        public RadToggleSwitchButton()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"ToggleButton\"><StackPanel Orientation=\"Horizontal\" Background=\"Transparent\">"
                + "<CheckBox IsHitTestVisible=\"False\" Focusable=\"False\" VerticalAlignment=\"Center\" IsChecked=\"{Binding IsChecked, RelativeSource={RelativeSource TemplatedParent}}\"/>"
                + "<ContentPresenter x:Name=\"State\" Margin=\"4,0\" VerticalAlignment=\"Center\" Content=\"{Binding UncheckedContent, RelativeSource={RelativeSource TemplatedParent}}\"/>"
                + "<ContentPresenter VerticalAlignment=\"Center\"/></StackPanel>"
                + "<ControlTemplate.Triggers><Trigger Property=\"IsChecked\" Value=\"True\">"
                + "<Setter TargetName=\"State\" Property=\"Content\" Value=\"{Binding CheckedContent, RelativeSource={RelativeSource TemplatedParent}}\"/>"
                + "</Trigger></ControlTemplate.Triggers></ControlTemplate>");
        }

        public object CheckedContent
        {
            get => GetValue(CheckedContentProperty);
            set => SetValue(CheckedContentProperty, value);
        }

        public object UncheckedContent
        {
            get => GetValue(UncheckedContentProperty);
            set => SetValue(UncheckedContentProperty, value);
        }
    }

    /// <summary>
    /// A button with a drop-down popup holding DropDownContent. A drop-down button opens the
    /// popup when clicked; a split button keeps its click and opens the popup from its arrow.
    /// A context menu given as DropDownContent opens as itself, below the button and with its
    /// DataContext, in place of the popup.
    /// </summary>
    public abstract class DropDownButtonBase : Button
    {
        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(DropDownButtonBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DropDownButtonBase),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        private DateTime _closedAt;

        protected DropDownButtonBase(bool split)
        {
            var arrow = split
                ? "<ToggleButton DockPanel.Dock=\"Right\" Focusable=\"False\" Padding=\"3,0\" Content=\"&#x25BE;\" IsChecked=\"{Binding IsOpen, RelativeSource={RelativeSource TemplatedParent}, Mode=TwoWay}\"/>"
                : "<TextBlock DockPanel.Dock=\"Right\" Margin=\"4,0,0,0\" VerticalAlignment=\"Center\" Text=\"&#x25BE;\"/>";
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"Button\"><Grid>"
                + "<Border Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\" Padding=\"{TemplateBinding Padding}\">"
                + "<DockPanel>" + arrow + "<ContentPresenter VerticalAlignment=\"Center\"/></DockPanel></Border>"
                + "<Popup x:Name=\"PART_Popup\" StaysOpen=\"False\" Placement=\"Bottom\" AllowsTransparency=\"True\" IsOpen=\"{Binding IsOpen, RelativeSource={RelativeSource TemplatedParent}, Mode=TwoWay}\">"
                + "<Border Background=\"White\" BorderBrush=\"Gray\" BorderThickness=\"1\"><ContentPresenter Content=\"{Binding DropDownContent, RelativeSource={RelativeSource TemplatedParent}}\"/></Border>"
                + "</Popup></Grid></ControlTemplate>");
            Background = SystemColors.ControlBrush;
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = new Thickness(1);
            Padding = new Thickness(4, 2, 4, 2);

            // The arrow's click only opens the drop-down: it goes no further than the button.
            AddHandler(ClickEvent, new RoutedEventHandler((s, e) => e.Handled |= e.OriginalSource is ToggleButton arrow && arrow.TemplatedParent == this));
        }

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (DropDownContent is ContextMenu menu)
            {
                // A context menu can't stand in the popup, so it opens and closes with IsOpen instead.
                BindingOperations.ClearBinding((Popup)GetTemplateChild("PART_Popup"), Popup.IsOpenProperty);
                menu.PlacementTarget = this;
                menu.Placement = PlacementMode.Bottom;
                menu.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
                menu.SetBinding(ContextMenu.IsOpenProperty, new Binding(nameof(IsOpen)) { Source = this, Mode = BindingMode.TwoWay });
            }
        }

        /// <summary>True when the popup closed a moment ago, so the same click should not reopen it.</summary>
        protected bool JustClosed => (DateTime.Now - _closedAt).TotalMilliseconds < 250;

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                ((DropDownButtonBase)d)._closedAt = DateTime.Now;
            }
        }
    }

    public class RadDropDownButton : DropDownButtonBase
    {
        public RadDropDownButton()
            : base(false)
        {
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (!JustClosed)
            {
                IsOpen = !IsOpen;
            }
        }
    }

    public class RadSplitButton : DropDownButtonBase
    {
        public RadSplitButton()
            : base(true)
        {
        }
    }

    /// <summary>Shows one font glyph; {telerik:Glyph Kind=...} gives the character.</summary>
    public class RadGlyph : TextBlock
    {
        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(RadGlyph), new PropertyMetadata(null, (d, e) => ((TextBlock)d).Text = (string)e.NewValue));

        public string Glyph
        {
            get => (string)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        /// <summary>A geometry of the glyph text drawn in the named font.</summary>
        public static Geometry GetGeometry(string glyph, string fontFamily)
        {
            var text = new FormattedText(glyph ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily(fontFamily), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 16, Brushes.Black, 1.0);
            return text.BuildGeometry(new Point());
        }
    }

    /// <summary>Gives a glyph character by name, for RadGlyph.Glyph.</summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class GlyphExtension : MarkupExtension
    {
        public string Kind { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Kind switch
            {
                "Plus" => "+",
                "Minus" => "\u2212",
                "Close" => "\u2715",
                _ => Kind,
            };
        }
    }

    /// <summary>A speech-bubble content control shown by CalloutPopupService.</summary>
    public class RadCallout : ContentControl
    {
    }

    /// <summary>Where a callout popup shows relative to its target.</summary>
    public class CalloutPopupSettings
    {
        public PlacementMode Placement { get; set; } = PlacementMode.Bottom;

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }
    }

    /// <summary>Shows callouts in popups placed at a target element.</summary>
    public static class CalloutPopupService
    {
        private static readonly System.Collections.Generic.Dictionary<RadCallout, Popup> Open = new();

        public static void Show(RadCallout callout, UIElement placementTarget, CalloutPopupSettings settings = null)
        {
            Close(callout);
            settings ??= new CalloutPopupSettings();
            var popup = new Popup
            {
                Child = callout,
                PlacementTarget = placementTarget,
                Placement = settings.Placement,
                HorizontalOffset = settings.HorizontalOffset,
                VerticalOffset = settings.VerticalOffset,
                StaysOpen = true,
                AllowsTransparency = true,
            };
            popup.Closed += (s, e) =>
            {
                popup.Child = null;
                Open.Remove(callout);
            };
            Open[callout] = popup;
            popup.IsOpen = true;
        }

        public static void Close(RadCallout callout)
        {
            if (callout != null && Open.TryGetValue(callout, out var popup))
            {
                popup.IsOpen = false;
            }
        }

        public static void CloseAll()
        {
            foreach (var popup in new System.Collections.Generic.List<Popup>(Open.Values))
            {
                popup.IsOpen = false;
            }
        }
    }
}
