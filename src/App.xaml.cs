using System.Windows;

namespace WPFSolution
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        #region Static Methods
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            var oSplashScreen = new SplashScreen("resource/images/numericalmethodsstartup400x300.png");
            oSplashScreen.Show(true);
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
        #endregion
    }
}
