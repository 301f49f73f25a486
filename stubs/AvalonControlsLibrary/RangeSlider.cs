// Stand-in for the AvalonControlsLibrary package, which no registry here serves: the one control
// that the Statistics panel places, with nothing of it called.
using System.Windows.Controls;

namespace AC.AvalonControlsLibrary.Controls
{
    public class RangeSlider : Control
    {
    }
}
