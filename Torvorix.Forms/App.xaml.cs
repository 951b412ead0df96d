namespace Torvorix.Forms
{
    public partial class App : Form.App
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ends the current navigation: the main page goes back to the first page of its stack.
        /// </summary>
        public static void NavigationFinish()
        {
            Current.MainPage.Navigation.PopToRootAsync();
        }
    }
}
