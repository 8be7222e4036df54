/*
 * Code-behind for a wizard page whose only behaviour is restoring the interface language. It
 * exposes its language and navigation areas. UtilizeState gives the language area this page as its
 * parent and selects the stored language.
 */
using System;
using System.Windows.Controls;

namespace Setup.Bootstrapper
{
    public partial class InstallWelcomePage : UserControl, ISwitchable
    {
        public InstallWelcomePage()
        {
            InitializeComponent();
        }

        #region Unpublic region
        #endregion

        #region Public region

        #region Public properties
        /// <summary>
        /// Returns the ChangeLangArea element declared in the page markup.
        /// </summary>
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

        /// <summary>
        /// The state argument is not read; the page only restores the UI language chosen earlier.
        /// </summary>
        public void UtilizeState(Object state)
        {
            #region Init by language

            // The parent link is set first, before the stored language is selected in the combo
            // box.
            ChangeLangArea.ParentPageWiew = this;

            Switcher.SelectByTag(ChangeLangArea.cbLanguage, Switcher.UserUiLanguage); 

            #endregion
        }

        #endregion

        #endregion

        #region Change Language

        /// <summary>
        /// Does nothing, so the page text stays as the markup defined it.
        /// </summary>
        public void ChangeLanguage(string strLanguage)
        {
            #region Change language of control

            #endregion        
        }
        #endregion
    }
}
