/*
 * Edits four pixel thicknesses for the CSS property named in CssProperty, keeping a WPF Thickness
 * and its text form Value in step. Setting a side writes into the stored struct and rebuilds
 * Value. Setting Value parses it back into Thickness and announces all four sides. Value is one
 * number when the sides match, otherwise four comma-separated numbers ordered left, top, right,
 * bottom, which is also the Thickness constructor order.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Support;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class ThicknessStyleViewModel : StyleViewModel<UniformIntPxStyle>
{
    private Thickness _thickness;
    private string _value = "0";

    [Browsable(false)]
    public string CssProperty { get; set; }
    
    [Browsable(false)]
    public string Value
    {
        get => _value;
        set
        {
            // UpdateIndividualValues runs whether or not SetProperty saw a change, so re-assigning
            // the same text re-parses it.
            SetProperty(ref _value, value);
            UpdateIndividualValues();
        }
    }

    [Browsable(false)]
    public Thickness Thickness
    {
        get => _thickness;
        set => SetProperty(ref _thickness, value);
    }
    
    [Display(Order = 1)]
    [DisplayName("Left")]
    [Description("Left Thickness in Px")]
    public int Left
    {
        get => (int)_thickness.Left;
        set
        {
            // _thickness is a struct field, so this changes it in place. The Thickness
            // notification is raised later, by UpdateMainValue.
            _thickness.Left = value;
            OnPropertyChanged(nameof(Left));
            UpdateMainValue();
        }
    }
    
    [Display(Order = 2)]
    [DisplayName("Top")]
    [Description("Top Thickness in Px")]
    public int Top
    {
        get => (int)_thickness.Top;
        set
        {
            _thickness.Top = value;
            OnPropertyChanged(nameof(Top));
            UpdateMainValue();
        }
    }
    
    [Display(Order = 3)]
    [DisplayName("Right")]
    [Description("Right Thickness in Px")]
    public int Right
    {
        get => (int)_thickness.Right;
        set
        {
            _thickness.Right = value;
            OnPropertyChanged(nameof(Right));
            UpdateMainValue();
        }
    }
    
    [Display(Order = 4)]
    [DisplayName("Bottom")]
    [Description("Bottom Thickness in Px")]
    public int Bottom
    {
        get => (int)_thickness.Bottom;
        set
        {
            _thickness.Bottom = value;
            OnPropertyChanged(nameof(Bottom));
            UpdateMainValue();
        }
    }

    public ThicknessStyleViewModel(string cssProperty)
    {
        CssProperty = cssProperty;
    }
    
    public ThicknessStyleViewModel(UniformIntPxStyle pxStyle, string cssProperty) : this(cssProperty)
    {
        // Value is rebuilt here from the loaded sides.
        Thickness = new Thickness(pxStyle.Left, pxStyle.Top, pxStyle.Right, pxStyle.Bottom);
        UpdateMainValue();
    }
    
    /// <summary>
    /// Each assignment rebuilds Value, so Load(10, 5) passes through "10,0,0,0", "10,5,0,0" and
    /// "10,5,10,0" before ending at "10,5,10,5".
    /// </summary>
    public void Load(int leftRight, int topBottom)
    {
        Left = leftRight;
        Top = topBottom;
        Right = leftRight;
        Bottom = topBottom;
    }
    public void Load(UniformIntPxStyle pxStyle)
    {
        Left = pxStyle.Left;
        Top = pxStyle.Top;
        Right = pxStyle.Right;
        Bottom = pxStyle.Bottom;
    }

    public void SetUniform(int value)
    {
        Top = value;
        Left = value;
        Right = value;
        Bottom = value;
    }

    /// <summary>
    /// CssProperty goes into the model, so the name given to the constructor, such as "padding",
    /// travels with the values.
    /// </summary>
    public override UniformIntPxStyle GetModel()
    {
        return new UniformIntPxStyle(CssProperty)
        {
            Top = (int)Thickness.Top,
            Bottom = (int)Thickness.Bottom,
            Left = (int)Thickness.Left,
            Right = (int)Thickness.Right
        };
    }
    
    private void UpdateMainValue()
    {
        var values = new double[]
        {
            Thickness.Left,
            Thickness.Top,
            Thickness.Right,
            Thickness.Bottom
        };
        
        // The uniform form writes Top, which equals every other side when AreEqual holds.
        Value = EmailBuilderHelper.AreEqual(values) 
            ? $"{(int)Thickness.Top}" 
            : $"{(int)Thickness.Left},{(int)Thickness.Top},{(int)Thickness.Right},{(int)Thickness.Bottom}";
            
        // Needed because the side setters bypass the Thickness setter.
        OnPropertyChanged(nameof(Thickness));
    }

    private void UpdateIndividualValues()
    {
        // Example: "3,4" parses to 3 and 4 and is padded with zeros, giving left 3, top 4, right 0
        // and bottom 0. A part that is not an integer becomes 0, and parts after the fourth are
        // dropped.
        if (Value.Contains(','))
        {
            var values = Value.Split(',')
                              .Select(v => int.TryParse(v, out var n) ? n : 0)
                              .ToList();

            if (values.Count != 4)
            {
                while (values.Count < 4)
                {
                    values.Add(0);
                }
            }
            
            Thickness = new Thickness(values[0], values[1], values[2], values[3]);

            OnPropertyChanged(nameof(Left));
            OnPropertyChanged(nameof(Top));
            OnPropertyChanged(nameof(Right));
            OnPropertyChanged(nameof(Bottom));
        }
        else if (int.TryParse(Value, out var number))
        {
            // Reached only for a single integer, which sets all four sides. Other text without a
            // comma, such as an empty string, leaves Thickness unchanged.
            Thickness = new Thickness(number);

            OnPropertyChanged(nameof(Left));
            OnPropertyChanged(nameof(Top));
            OnPropertyChanged(nameof(Right));
            OnPropertyChanged(nameof(Bottom));
        }
    }
}
