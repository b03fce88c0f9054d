/*
 * Holds a spacer widget's only setting, its height, which the model constructor loads over the
 * Init defaults and GetModel copies into a new SpacerStyle.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles
{
    public class SpacerWidgetStyleViewModel : WidgetStyleViewModel<SpacerStyle>
    {
        /// <summary>
        /// Replacing the whole Height child raises PropertyChanged through SetProperty.
        /// </summary>
        public IntValueStyleViewModel Height { get => _height; set => SetProperty(ref _height, value); }

        private IntValueStyleViewModel _height = new IntValueStyleViewModel();

        public SpacerWidgetStyleViewModel()
        {
            Init();
        }

        public SpacerWidgetStyleViewModel(SpacerStyle style)
        {
            Init();
            Height.Load(style.Height);
        }

        private void Init()
        {
            // Height defaults to 60 and moves between 1 and 400 in steps of 10.
            Height.Load(defaultValue: 60, minValue: 1, maxValue: 400, stepValue: 10);
        }

        public override SpacerStyle GetModel()
        {
            return new SpacerStyle
            {
                Height = Height.GetModel()
            };
        }
    }
}
