/*
 * A language picker. When the combo box selection changes, the selected item's Tag string is used
 * as the language code. That code goes to Switcher.ChangeLanguage together with ParentPageWiew,
 * and then to that page's own ChangeLanguage if the page implements ISwitchable.
 */
namespace Setup.Bootstrapper 
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ChangeLangArea.xaml
    /// </summary>
    public partial class ChangeLangArea : UserControl
    {
        public ChangeLangArea()
        {
            InitializeComponent();
        }

        private void cbLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Switcher.ChangeLanguage((((sender) as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString(), this.ParentPageWiew);
            if (ParentPageWiew != null)
            {
                if ((ParentPageWiew as ISwitchable) != null)
                    (ParentPageWiew as ISwitchable).ChangeLanguage((((sender) as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString());
            }
        }

        /// <summary>
        /// This is null unless the host sets it. While it is null, only the Switcher call runs and
        /// no page is told of the change.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public UserControl ParentPageWiew { get; set; }
    }
}
