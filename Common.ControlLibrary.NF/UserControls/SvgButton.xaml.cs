/*
 * Defines a Button whose look comes from a default style keyed by its own type. It exposes
 * dependency properties for a stroke thickness, a text label, corner rounding, a normal image, and
 * a mark image with its visibility. It adds no behavior beyond these stored values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Common.ControlLibrary.UserControls
{
    public class SvgButton : Button
    {
        static SvgButton()
        {
            // Without this override the control would take the plain Button style; with it, WPF
            // looks up a default style whose key is typeof(SvgButton).
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SvgButton), new FrameworkPropertyMetadata(typeof(SvgButton)));
        }

        //边框粗细
        public static readonly DependencyProperty StrokeThicknessDependencyProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(SvgButton), new PropertyMetadata(1.0));
        /// <summary>
        /// The field name ends in DependencyProperty, but the registered name is StrokeThickness,
        /// which is the name XAML and bindings use; the default is 1.0.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessDependencyProperty); }
            set { SetValue(StrokeThicknessDependencyProperty, value); }
        }

        //标记文本
        public static readonly DependencyProperty TextDependencyProperty = DependencyProperty.Register("Text", typeof(string), typeof(SvgButton), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to null, so there is no label text unless it is set.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextDependencyProperty); }
            set { SetValue(TextDependencyProperty, value); }
        }

        //圆角
        public static readonly DependencyProperty CornerRadiusDependencyProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(SvgButton), new PropertyMetadata(new CornerRadius(0)));
        /// <summary>
        /// The default CornerRadius(0) gives square corners.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusDependencyProperty); }
            set { SetValue(CornerRadiusDependencyProperty, value); }
        }

        /// <summary>
        /// SVG 普通图片
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
       DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(SvgButton), new PropertyMetadata());
        /// <summary>
        /// Defaults to null, because PropertyMetadata() supplies no value.
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// SVG 标识可见性
        /// </summary>
        public static readonly DependencyProperty IdentificationVisibilityProperty =
           DependencyProperty.Register("IdentificationVisibility", typeof(Visibility), typeof(SvgButton), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Defaults to Collapsed, unlike the usual Visibility default of Visible.
        /// </summary>
        public Visibility IdentificationVisibility
        {
            get { return (Visibility)GetValue(IdentificationVisibilityProperty); }
            set { SetValue(IdentificationVisibilityProperty, value); }
        }

        /// <summary>
        /// SVG 标识
        /// </summary>
        public static readonly DependencyProperty IdentificationImageProperty =
           DependencyProperty.Register("IdentificationImage", typeof(ImageSource), typeof(SvgButton), new PropertyMetadata());
        public ImageSource IdentificationImage
        {
            get { return (ImageSource)GetValue(IdentificationImageProperty); }
            set { SetValue(IdentificationImageProperty, value); }
        }

    }
}
