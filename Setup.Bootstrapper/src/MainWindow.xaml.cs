/*
 * The main installer window. Its constructor binds the view model, gives the view model the native
 * window handle, registers the window with Switcher as the page host and starts the title bar
 * timer. Navigate places a page in one of two content areas, and closing is routed to the exit
 * command.
 */
namespace Setup.Bootstrapper 
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(MainViewModel viewModel)
        {
            // DataContext is assigned before InitializeComponent, so bindings declared in the XAML
            // resolve against the view model as soon as they are created.
            this.DataContext = viewModel;
            this.InitializeComponent();
            // EnsureHandle creates the native handle even though the window is not shown yet, so
            // the view model has a valid handle from construction onward.
            viewModel.ViewWindowHandle = new WindowInteropHelper(this).EnsureHandle();

            Switcher.pageSwitcher = this;
            this.ProductTitleBar.StartTimeChangeTitleBar();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            QuabevanPlusBA.MainViewModel.ExitCommand.Execute(null);
            // Close is always cancelled here, so the window never closes through this path alone;
            // shutdown is left to the exit command.
            e.Cancel = true;
            base.OnClosing(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (IsActive && WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = (SystemParameters.PrimaryScreenWidth / 2) - (this.ActualWidth / 2);
                Top = (SystemParameters.PrimaryScreenHeight / 2) - (this.ActualHeight / 2);
            }
        }

        public void Navigate(UserControl nextPage)
        {
            // Pages with a Height of 400 or less use the title layout, and taller pages use the
            // full area. An unset Height is NaN, which fails this comparison, so such a page goes
            // to the full area.
            if (nextPage.Height <= 400)
            {
                spTitle.Visibility = Visibility.Visible;
                spFull.Visibility = Visibility.Collapsed;
                this.PageArea.pageContent.Content = nextPage;
            }
            else
            {
                spTitle.Visibility = Visibility.Collapsed;
                spFull.Visibility = Visibility.Visible;
                this.PageFullArea.pageContent.Content = nextPage; 
            }
        }

        /// <summary>
        /// Always uses the title-layout area, whatever the page height, and does not change
        /// visibility. The page is placed first, so a page that is not ISwitchable is already shown
        /// when the ArgumentException is thrown.
        /// </summary>
        public void Navigate(UserControl nextPage, object state)
        {
            this.PageArea.pageContent.Content = nextPage;

            ISwitchable screen = nextPage as ISwitchable;

            if (screen != null)
                screen.UtilizeState(state);
            else
                throw new ArgumentException("NextPage is not ISwitchable! " + nextPage.Name);
        }

    }
}
