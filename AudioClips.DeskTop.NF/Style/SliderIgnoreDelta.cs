/*
 * Declares a Slider subclass that adds no members, so it behaves like Slider.
 */
using System.Windows.Controls;

namespace AudioClips.DeskTop.NF.Style;

public class SliderIgnoreDelta : Slider
{
}
