using System.Windows.Controls;

namespace Setup.Bootstrapper
{
    /// <summary>
    /// Interaction logic for PageFullArea.xaml
    /// </summary>
    public partial class PageFullArea : UserControl
    {
        /// <summary>
        /// Has no code-behind logic; whatever fills pageContent is set from outside this control.
        /// </summary>
        public PageFullArea()
        {
            InitializeComponent();
        }

    }
}
