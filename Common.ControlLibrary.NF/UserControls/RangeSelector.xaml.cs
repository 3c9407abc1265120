/*
 * Provides a range slider. Two mask sliders set StartValue and EndValue within Minimum to Maximum,
 * and a cursor slider sets CurrentValue inside that range. Each mask handler first clamps its
 * value, then pulls CurrentValue back into the range, then calls ClipSlider. ClipSlider turns
 * StartValue and EndValue into the StartRect and EndRect shading areas and stores their difference
 * in SelectionValue. ClipSlider needs a laid-out size, so the first useful call comes from the
 * Loaded handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Common.ControlLibrary.UserControls
{
    /// <summary>
    /// 滤网式游标
    /// </summary>
    public partial class RangeSelector : UserControl
    {
        /// <summary>
        /// These are the defaults for the range and value properties below. The static
        /// registrations read them when they run, so they must stay declared above those
        /// registrations; otherwise the static initializers would see 0 for both.
        /// </summary>
        private static long _max = 100;
        private static long _min = 0;

        /// <summary>
        /// 右盖板
        /// </summary>
        private static readonly DependencyProperty EndRectProperty =
            DependencyProperty.Register("EndRect", typeof(Rect), typeof(RangeSelector));

        /// <summary>
        /// 游标背景
        /// </summary>
        private static readonly DependencyProperty SliderBackgroundProperty =
            DependencyProperty.Register("SliderBackground", typeof(Brush), typeof(RangeSelector), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
        /// <summary>
        /// 左盖板
        /// </summary>
        private static readonly DependencyProperty StartRectProperty =
            DependencyProperty.Register("StartRect", typeof(Rect), typeof(RangeSelector));

        /// <summary>
        /// EndValue and Maximum start at 100, and Minimum, StartValue and CurrentValue start at 0,
        /// so a fresh control selects the whole range.
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(long), typeof(RangeSelector), new PropertyMetadata(_max));
        public static readonly DependencyProperty MaximumProperty =
           DependencyProperty.Register("Maximum", typeof(long), typeof(RangeSelector), new PropertyMetadata(_max));
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(long), typeof(RangeSelector), new PropertyMetadata(_min));
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register("StartValue", typeof(long), typeof(RangeSelector), new PropertyMetadata(_min));
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(long), typeof(RangeSelector), new PropertyMetadata(_min));
        /// <summary>
        /// Registered without a default, so SelectionValue reads 0 until ClipSlider first runs.
        /// </summary>
        public static readonly DependencyProperty SelectionValueProperty =
            DependencyProperty.Register("SelectionValue", typeof(long), typeof(RangeSelector));

        /// <summary>
        /// 右盖板
        /// </summary>
        private Rect EndRect
        {
            get => (Rect)this.GetValue(EndRectProperty);
            set => this.SetValue(EndRectProperty, value);
        }
        /// <summary>
        /// 左盖板
        /// </summary>
        private Rect StartRect
        {
            get => (Rect)this.GetValue(StartRectProperty);
            set => this.SetValue(StartRectProperty, value);
        }
        /// <summary>
        /// 特效结束值
        /// </summary>
        public long EndValue
        {
            get => (long)this.GetValue(EndValueProperty);
            set => this.SetValue(EndValueProperty, value);
        }
        /// <summary>
        /// 滑块最大值
        /// </summary>
        public long Maximum
        {
            get => (long)this.GetValue(MaximumProperty);
            set => this.SetValue(MaximumProperty, value);
        }
        /// <summary>
        /// 滑块最小值
        /// </summary>
        public long Minimum
        {
            get => (long)this.GetValue(MinimumProperty);
            set => this.SetValue(MinimumProperty, value);
        }
        /// <summary>
        /// 游标背景(颜色或渐变色)
        /// </summary>
        public Brush SliderBackground
        {
            get => (Brush)this.GetValue(SliderBackgroundProperty);
            set => this.SetValue(SliderBackgroundProperty, value);
        }
        /// <summary>
        /// 特效启始值
        /// </summary>
        public long StartValue
        {
            get => (long)this.GetValue(StartValueProperty);
            set => this.SetValue(StartValueProperty, value);
        }
        /// <summary>
        /// 滑块当前值
        /// </summary>
        public long CurrentValue
        {
            get => (long)this.GetValue(CurrentValueProperty);
            set => this.SetValue(CurrentValueProperty, value);
        }
        /// <summary>
        /// 选择值
        /// </summary>
        public long SelectionValue
        {
            get => (long)this.GetValue(SelectionValueProperty);
            set => this.SetValue(SelectionValueProperty, value);
        }


        public RangeSelector()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 设置游标裁剪区域
        /// 加载和特效值变化都会触发
        /// </summary>
        private void ClipSlider()
        {
            // Before layout the size is 0 and no pixel scale can be formed, so the masks are left
            // as they are; a later call after Loaded fills them in.
            if (ActualWidth == 0 || ActualHeight == 0)
            {
                return;
            }

            // Pixels per unit, with 32 px held back for the track ends; values count from Minimum.
            // For example, width 232, Minimum 0 and Maximum 100 give scale = 2. StartValue 20
            // then puts the left mask edge at 55, and EndValue 80 puts the right mask edge at 177.
            var scale = (ActualWidth - 32) / (Maximum - Minimum);
            var startEdge = scale * (StartValue - Minimum) + 15;
            var endEdge = scale * (EndValue - Minimum) + 17;
            // The left mask covers from 0 to startEdge and the right mask covers from endEdge
            // onward. The area between them stays unshaded.
            StartRect = new Rect(0, 0, startEdge, ActualHeight);
            EndRect = new Rect(endEdge, 0, ActualWidth, ActualHeight);
            // With StartValue 20 and EndValue 80 this gives 60, the width of the selection in
            // value units.
            SelectionValue = EndValue - StartValue;
        }

        private void Control_RangeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is the first point at which ActualWidth and ActualHeight are known, so this
            // call draws the initial masks.
            ClipSlider();
        }

        /// <summary>
        /// Handles the left mask slider. A value past EndValue sets StartValue to EndValue, and a
        /// value below Minimum puts back the previous value; in any other case StartValue is not
        /// touched here. For example, with EndValue 80 a drag to 90 sets StartValue to 80.
        /// </summary>
        private void Slider_Decrease_Mask_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            if (e.NewValue > EndValue)
            {
                StartValue = EndValue;
            }
            else if (e.NewValue < Minimum)
            {
                StartValue = (long)e.OldValue;
            }
            // The test uses the raw new value, not the clamped StartValue. With CurrentValue 50
            // and a drag to 90, the cursor moves to StartValue, here 80, so it never sits left of
            // the selection.
            if (CurrentValue < e.NewValue)
            {
                CurrentValue = StartValue;
            }
            // The masks are redrawn after every change, including the clamped cases.
            ClipSlider();
        }

        /// <summary>
        /// Mirrors the left mask handler for the right mask. A value below StartValue sets EndValue
        /// to StartValue, and a value above Maximum puts back the previous value.
        /// </summary>
        private void Slider_Increase_Mask_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue < StartValue)
            {
                EndValue = StartValue;
            }
            else if (e.NewValue > Maximum)
            {
                EndValue = (long)e.OldValue;
            }
            // With StartValue 20, CurrentValue 50 and a drag to 10, EndValue becomes 20 and the
            // cursor follows it to 20.
            if (CurrentValue > e.NewValue)
            {
                CurrentValue = EndValue;
            }
            ClipSlider();
        }

        /// <summary>
        /// Keeps the cursor between StartValue and EndValue by snapping it to the bound it crossed.
        /// It does not call ClipSlider, because the masks depend only on StartValue and EndValue.
        /// </summary>
        private void Slider_Cursor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue < StartValue)
            {
                CurrentValue = StartValue;
            }
            else if (e.NewValue > EndValue)
            {
                CurrentValue = EndValue;
            }
        }
    }
}
