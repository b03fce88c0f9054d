/*
 * Holds an image widget's style: width, alignment and corner radius as child style view models,
 * plus three text entries for image url, alt text and open url. Both constructors run Init, and
 * the model constructor then loads width, alignment and corner radius from the stored style.
 * GetModel returns only those same three values, so the text entries neither come from nor go into
 * ImageStyle.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles
{
    public class ImageWidgetStyleViewModel : WidgetStyleViewModel<ImageStyle>
    {
        [Display(Order = 1)]
        [DisplayName("Image Width (%)")]
        [Description("")]
        public IntValueStyleViewModel ImageWidth { get; set; } = new IntValueStyleViewModel();

        [Display(Order = 2)]
        [DisplayName("Image Alignment")]
        [Description("")]
        public HorizontalAlignmentStyleViewModel ImageAlignment { get; set; } = new HorizontalAlignmentStyleViewModel();

        [Display(Order = 3)]
        [DisplayName("Corner Radius")]
        [Description("")]
        public CornerRadiusStyleViewModel CornerRadius { get; set; } = new CornerRadiusStyleViewModel("Corner Radius");

        /// <summary>
        /// Created in Init because its change callback calls an instance method, which a property
        /// initializer cannot reference.
        /// </summary>
        [Display(Order = 4)]
        [DisplayName("Image Url")]
        [Description("")]
        public StringPropertyValueStyleViewModel ImageUrl { get; set; }

        [Display(Order = 5)]
        [DisplayName("Alt Text")]
        [Description("")]
        public StringPropertyValueStyleViewModel AltText { get; set; }

        [Display(Order = 6)]
        [DisplayName("Open Url")]
        [Description("")]
        public StringPropertyValueStyleViewModel OpenUrl { get; set; }

        public ImageWidgetStyleViewModel()
        {
            Init();
        }
        /// <summary>
        /// Stored values overwrite the defaults Init has just set.
        /// </summary>
        public ImageWidgetStyleViewModel(ImageStyle style)
        {
            Init();

            ImageWidth.Load(style.ImageWidth);
            ImageAlignment.Load(style.ImageAlignment);
            CornerRadius.Load(style.CornerRadius);
        }

        private void Init()
        {
            // Each callback raises PropertyChanged on this view model for the matching property
            // name.
            ImageUrl = new StringPropertyValueStyleViewModel(() => OnPropertyChanged(nameof(ImageUrl)));
            AltText = new StringPropertyValueStyleViewModel(() => OnPropertyChanged(nameof(AltText)));
            OpenUrl = new StringPropertyValueStyleViewModel(() => OnPropertyChanged(nameof(OpenUrl)));

            // Width is in percent, with a default of 80, a range of 0 to 100 and a step of 5;
            // alignment defaults to centre and corners to 0 on every side.
            ImageWidth.Load(defaultValue: 80, minValue: 0, maxValue: 100, stepValue: 5);

            ImageAlignment.Alignment = Shared.Project.EmailBuilder.Enums.HorizontalAlignments.Center;

            CornerRadius.SetUniform(0);
        }

        public override ImageStyle GetModel()
        {
            return new ImageStyle
            {
                ImageWidth = ImageWidth.GetModel(),
                ImageAlignment = ImageAlignment.GetModel(),
                CornerRadius = CornerRadius.GetModel()

            };
        }
    }
}
