namespace Setup.Bootstrapper 
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PageArea.xaml
    /// </summary>
    public partial class PageArea : UserControl
    {
        public PageArea()
        {
            InitializeComponent();
        }
    }
}
