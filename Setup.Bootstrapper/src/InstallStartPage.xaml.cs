/*
 * A setup page control implementing ISwitchable. UtilizeState hooks the language area to this page
 * and selects the current UI language. Its hyperlink handlers pass either the link's full URI or
 * its local file path to Process.Start and do not catch exceptions, so a launch failure leaves the
 * handler.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Setup.Bootstrapper
{
    public partial class InstallStartPage : UserControl, ISwitchable
    {
        public InstallStartPage()
        {
            InitializeComponent();
        }

        #region Unpublic region
        #endregion

        #region Public region

        #region Public properties
        public ChangeLangArea ControlChangeLangArea
        { 
            get { return ChangeLangArea; } 
        }

        public NavigateArea ControlNavigateArea
        {
            get { return NavigateArea; }
        }

        #endregion
        #region Public methods

        public void UtilizeState(Object state)
        {
            #region Init by language

            // This assignment comes first, so the language area already refers to this page when
            // its combo box selection changes.
            ChangeLangArea.ParentPageWiew = this;

            // The state argument is unused; only Switcher.UserUiLanguage decides the selection.
            Switcher.SelectByTag(ChangeLangArea.cbLanguage, Switcher.UserUiLanguage); 

            #endregion
        }

        #endregion

        #endregion

        #region Change Language

        public void ChangeLanguage(string strLanguage)
        {
            #region Change language of control

            #endregion        
        }
        #endregion

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // AbsoluteUri keeps the scheme and escaping; if the start throws, the next line is
            // skipped.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
            e.Handled = true;
        }
    }
}
