/*
 * Edits four corner radii in pixels and keeps two forms in step: a WPF CornerRadius in Radius and
 * a text form in Value. Setting a corner writes into the stored struct and rebuilds Value. Setting
 * Value parses it back into Radius and announces all four corners. Value holds one number when the
 * corners match, otherwise four comma-separated numbers ordered top left, top right, bottom right,
 * bottom left, which is also the CornerRadius constructor order.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Support;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class CornerRadiusStyleViewModel: StyleViewModel<CornerRadiusStyle>
{
    private CornerRadius _radius;
    private string _value = "0";
    
    [Browsable(false)]
    public string CssProperty { get; set; }
    
    [Browsable(false)]
    public string Value
    {
        get => _value;
        set
        {
            // UpdateIndividualValues runs even when SetProperty reports no change, so assigning
            // the same text still re-parses it.
            SetProperty(ref _value, value);
            UpdateIndividualValues();
        }
    }

    [Browsable(false)]
    public CornerRadius Radius
    {
        get => _radius;
        set => SetProperty(ref _radius, value);
    }
    
    [Display(Order = 1)]
    [DisplayName("Top Left")]
    [Description("Top Left Corner Radius in Px")]
    public int TopLeft
    {
        get => (int)_radius.TopLeft;
        set
        {
            // _radius is a struct field, so this changes the stored radius in place. Radius raises
            // its notification later, from UpdateMainValue.
            _radius.TopLeft = value;
            OnPropertyChanged(nameof(TopLeft));
            UpdateMainValue();
        }
    }
    
    [Display(Order = 2)]
    [DisplayName("Top Right")]
    [Description("Top Right Corner Radius in Px")]
    public int TopRight
    {
        get => (int)_radius.TopRight;
        set
        {
            _radius.TopRight = value;
            OnPropertyChanged(nameof(TopRight));
            UpdateMainValue();
        }
    }
    
    [Display(Order = 3)]
    [DisplayName("Bottom Left")]
    [Description("Bottom Left Corner Radius in Px")]
    public int BottomLeft
    {
        get => (int)_radius.BottomLeft;
        set
        {
            _radius.BottomLeft = value;
            OnPropertyChanged(nameof(BottomLeft));
            UpdateMainValue();
        }
    }
    
    [Display(Order = 4)]
    [DisplayName("Bottom Right")]
    [Description("Bottom Right Corner Radius in Px")]
    public int BottomRight
    {
        get => (int)_radius.BottomRight;
        set
        {
            _radius.BottomRight = value;
            OnPropertyChanged(nameof(BottomRight));
            UpdateMainValue();
        }
    }
    
    public CornerRadiusStyleViewModel(string cssProperty)
    {
        CssProperty = cssProperty;
    }

    public CornerRadiusStyleViewModel(CornerRadiusStyle radius, string name)
        : this(name)
    {
        // WPF's CornerRadius constructor order is topLeft, topRight, bottomRight, bottomLeft.
        // Value is rebuilt here from the loaded corners.
        Radius = new CornerRadius(radius.TopLeft, radius.TopRight, radius.BottomRight, radius.BottomLeft);
        UpdateMainValue();
    }

    public void Load(CornerRadiusStyle pxStyle)
    {
        TopLeft = pxStyle.TopLeft;
        TopRight = pxStyle.TopRight;
        BottomRight = pxStyle.BottomRight;
        BottomLeft = pxStyle.BottomLeft;
    }
    
    /// <summary>
    /// Each assignment rebuilds Value, so SetUniform(6) passes through "6,0,0,0", "6,6,0,0" and
    /// "6,6,6,0". It ends at "6" once AreEqual reports the four corners equal.
    /// </summary>
    public void SetUniform(int value)
    {
        TopLeft = value;
        TopRight = value;
        BottomRight = value;
        BottomLeft = value;
    }
    
    public override CornerRadiusStyle GetModel()
    {
        return new CornerRadiusStyle
        {
            TopLeft   = (int)Radius.TopLeft,
            TopRight  = (int)Radius.TopRight,
            BottomLeft = (int)Radius.BottomLeft,
            BottomRight = (int)Radius.BottomRight
        };
    }

    /// <summary>
    /// The array order only feeds the equality test. The text uses top left, top right, bottom
    /// right, bottom left, so corners 8, 4, 2, 0 in that order give "8,4,2,0".
    /// </summary>
    private void UpdateMainValue()
    {
        var values = new double[]
        {
            Radius.TopLeft,
            Radius.TopRight,
            Radius.BottomLeft,
            Radius.BottomRight
        };
        
        Value = EmailBuilderHelper.AreEqual(values) 
            ? $"{(int)Radius.TopLeft}" 
            : $"{(int)Radius.TopLeft},{(int)Radius.TopRight},{(int)Radius.BottomRight},{(int)Radius.BottomLeft}";
            
        // Needed because the corner setters change _radius directly instead of going through the
        // Radius setter.
        OnPropertyChanged(nameof(Radius));
    }

    private void UpdateIndividualValues()
    {
        // Example: "8, 4" splits into 8 and 4, since int.TryParse accepts the spaces. It is padded
        // to 8,4,0,0 and sets top left 8 and top right 4. A part such as "x" becomes 0, and parts
        // after the fourth are ignored.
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
            
            Radius = new CornerRadius(values[0], values[1], values[2], values[3]);
            
            OnPropertyChanged(nameof(TopLeft));
            OnPropertyChanged(nameof(TopRight));
            OnPropertyChanged(nameof(BottomRight));
            OnPropertyChanged(nameof(BottomLeft));

        }
        else if (int.TryParse(Value, out var number))
        {
            // Reached only for a single integer, which sets all four corners. Any other text
            // without a comma, such as an empty string, leaves Radius unchanged.
            Radius = new CornerRadius(number);
            OnPropertyChanged(nameof(TopLeft));
            OnPropertyChanged(nameof(TopRight));
            OnPropertyChanged(nameof(BottomRight));
            OnPropertyChanged(nameof(BottomLeft));
        }
    }
}
