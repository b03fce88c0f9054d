/*
 * Holds one integer style value together with Min, Max and Step for the editor, and converts it to
 * and from IntValueStyle.
 */
using System.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class IntValueStyleViewModel: StyleViewModel<IntValueStyle>
{
    /// <summary>
    /// The range is the full int range until Load sets a narrower one. Nothing here clamps IntValue
    /// to it.
    /// </summary>
    private int _min = int.MinValue;
    private int _max = int.MaxValue;
    private int _step = 1;
    
    private int _intValue;
    
    [Browsable(false)]
    public int IntValue
    {
        get => _intValue;
        // Raises the notification on every assignment, even when the value is unchanged, because
        // it does not go through SetProperty.
        set
        {
            _intValue = value;
            OnPropertyChanged(nameof(IntValue));
        }
    }
    
    [Browsable(false)]
    public int Min
    {
        get => _min;
        set
        {
            SetProperty(ref _min, value);
        }
    }
    
    [Browsable(false)]
    public int Max
    {
        get => _max;
        set
        {
            SetProperty(ref _max, value);
        }
    }
    
    [Browsable(false)]
    public int Step
    {
        get => _step;
        set
        {
            SetProperty(ref _step, value);
        }
    }
    
    public IntValueStyleViewModel()
    {
    }

    public override IntValueStyle GetModel()
    {
        return new IntValueStyle(IntValue);
    }

    /// <summary>
    /// Copies only the number. The range and step stay as they were.
    /// </summary>
    public void Load(IntValueStyle intValueStyle)
    {
        IntValue = intValueStyle.IntValue;
    }
    
    public void Load(int defaultValue, int minValue, int maxValue, int stepValue)
    {
        IntValue = defaultValue;
        Min = minValue;
        Max = maxValue;
        Step = stepValue;
    }

}
