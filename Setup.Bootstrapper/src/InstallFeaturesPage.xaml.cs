/*
 * A setup page control with no hyperlink handling. Its ISwitchable members expose the language and
 * navigation areas, and UtilizeState ties the language area to this page and selects the current
 * UI language.
 */
using System;
using System.Windows.Controls;

namespace Setup.Bootstrapper
{
    public partial class InstallFeaturesPage : UserControl, ISwitchable
    {
        public InstallFeaturesPage()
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

            // This is assigned before selecting, so the language area already knows its page when
            // the combo box selection changes.
            ChangeLangArea.ParentPageWiew = this;

            // The state argument is not read here.
            Switcher.SelectByTag(ChangeLangArea.cbLanguage, Switcher.UserUiLanguage); 

            #endregion
        }

        #endregion

        #endregion

        #region Change Language

        /// <summary>
        /// The method accepts any value, including null, because its body reads nothing.
        /// </summary>
        public void ChangeLanguage(string strLanguage)
        {
            #region Change language of control

            #endregion        
        }
        #endregion
    }
}
