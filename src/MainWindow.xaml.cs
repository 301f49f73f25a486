/*
 * Acts as a launcher: the caption of the clicked button picks which tool window opens, and that
 * window then replaces this one as the application's main window.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFSolution
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            Window NextWindow = null;
            if (button != null)
            {
                // Any caption other than the two matched here opens the differential equations
                // window.
                switch (button.Content.ToString())
                {
                    case "Matrixs":
                        NextWindow = new MatrixWindow();
                        break;
                    case "Interpolation":
                        NextWindow = new InterpolationWindow();
                        break;
                    default:
                        NextWindow = new DifferentialEquationsWindow();
                        break;
                }
            }
            if (NextWindow != null)
            {
                // The new window becomes the main window and is shown before this one closes, so
                // the application still has an open main window when this one goes.
                Application.Current.MainWindow = NextWindow;
                NextWindow.Show();
                NextWindow.Activate();
                this.Close();
            }
        }
    }
}
