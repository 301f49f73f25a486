using System.Windows.Controls;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for InfoLundinReference.xaml
    /// </summary>
    public partial class InfoLundinReference : UserControl
    {
        /// <summary>
        /// Placeholder control with an empty layout and no logic of its own.
        /// </summary>
        public InfoLundinReference()
        {
            InitializeComponent();
        }
    }
}
