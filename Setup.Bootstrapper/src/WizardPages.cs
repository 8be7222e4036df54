/*
 * Defines the WPF wizard pages of the setup bootstrapper, each a UserControl that implements
 * ISwitchable and hands its language area and navigation area to callers through two read-only
 * properties. UtilizeState links each page's ChangeLangArea back to the page, then passes its
 * language combo box and Switcher.UserUiLanguage to Switcher.SelectByTag. Hyperlink handlers pass
 * either the link's absolute URI or its local file path to Process.Start and mark the routed event
 * handled. InstallLibraryPage also reacts to a library type change by updating the shared
 * QuabevanPlusBA.MainViewModel.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows.Controls.Primitives;
using static Setup.Bootstrapper.Model;



namespace Setup.Bootstrapper
{
    /// <summary>
    /// Interaction logic for EmptyPage.xaml
    /// </summary>
    public partial class EmptyPage : UserControl, ISwitchable
    {
        /// <summary>
        /// InitializeComponent loads the page's XAML and creates the named ChangeLangArea and
        /// NavigateArea elements, so the properties below return null until it has run.
        /// </summary>
        public EmptyPage()
        {
            this.InitializeComponent();          
        }

        #region ISwitchable Members
        /// <summary>
        /// Returns the named language area from the XAML, so callers can reach it through
        /// ISwitchable without knowing the concrete page type.
        /// </summary>
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        /// <summary>
        /// Returns the named navigation area from the XAML.
        /// </summary>
        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        /// <summary>
        /// The state argument is not read here, so any object, including null, gives the same
        /// result.
        /// </summary>
        public void UtilizeState(Object state)
        {
            // Sets the back-reference first so that the language area knows which page owns it
            // before the combo box selection is changed on the next line.
            this.ChangeLangArea.ParentPageWiew = this;
            // Passes the combo box and Switcher.UserUiLanguage to SelectByTag, which brings this
            // page's language area in line with the current UI language each time the page is
            // used.
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion

        /// <summary>
        /// Handles links whose target is a web address. The full AbsoluteUri, including scheme and
        /// query, is given to Process.Start as its file name.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops RequestNavigate from routing on to a containing
            // navigation host, which would otherwise try to navigate as well.
            e.Handled = true;
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
            e.Handled = true;
        }
    }

    //*********************************************************************************

    /// <summary>
    /// Interaction logic for EmptyPageFull.xaml
    /// </summary>
    public partial class EmptyPageFull : UserControl, ISwitchable
    {
        /// <summary>
        /// Builds the page from EmptyPageFull.xaml. Its members follow the same pattern as
        /// EmptyPage.
        /// </summary>
        public EmptyPageFull()
        {
            this.InitializeComponent();
        }

        #region ISwitchable Members
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        /// <summary>
        /// Each call sets the owner reference and the language selection again, so a page that is
        /// shown more than once still shows the current language.
        /// </summary>
        public void UtilizeState(Object state)
        {
            this.ChangeLangArea.ParentPageWiew = this;
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
            e.Handled = true;
        }
    }

    //*********************************************************************************
    /// <summary>
    /// Interaction logic for InstallLibraryPage.xaml
    /// </summary>
    public partial class InstallLibraryPage : UserControl, ISwitchable
    {
        /// <summary>
        /// Builds the library page from XAML. The library type combo box is wired to
        /// cbLibraryType_SelectionChanged there.
        /// </summary>
        public InstallLibraryPage()
        {
            this.InitializeComponent();
        }

        #region ISwitchable Members
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        /// <summary>
        /// Follows the same order as the other pages: it links the language area to this page
        /// first, then selects the current language.
        /// </summary>
        public void UtilizeState(Object state)
        {
            this.ChangeLangArea.ParentPageWiew = this;
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
            e.Handled = true;
        }

        /// <summary>
        /// Runs on each library type change. The test compares the view model's LibraryType string
        /// with the enum member's name, so it matches only the exact text LibDefault.
        /// </summary>
        private void cbLibraryType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boolean isDefault = QuabevanPlusBA.MainViewModel.LibraryType == LibraryTypes.LibDefault.ToString();
            // For example, with LibraryType equal to LibDefault, isDefault is true and both the
            // directory text field and the change button are disabled. Any other value enables
            // both.
            QuabevanPlusBA.MainViewModel.IsEnabledText_LibraryDirectory = !isDefault;
            QuabevanPlusBA.MainViewModel.IsEnabledBtn_DirLibraryChange = !isDefault;
            // For a non-default type the current LibraryDirectory is kept, so a path the user
            // typed earlier stays in place.
            if (isDefault)
            {
                // The copy on the next line reads QuabevanPlusBA.Model.LibraryDirectory, so it has
                // to come after the reset. Otherwise the bound field would show whatever that
                // value held before.
                QuabevanPlusBA.MainViewModel.SetLibraryPathToDefault();
                QuabevanPlusBA.MainViewModel.LibraryDirectory = QuabevanPlusBA.Model.LibraryDirectory;
            }
        }
    }
    //*********************************************************************************
    /// <summary>
    /// Interaction logic for InstallDirPage.xaml
    /// </summary>
    public partial class InstallDirPage : UserControl, ISwitchable
    {
        /// <summary>
        /// Builds the install directory page. It has no handlers of its own beyond the shared
        /// hyperlink pair.
        /// </summary>
        public InstallDirPage()
        {
            this.InitializeComponent();
        }

        #region ISwitchable Members
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        public void UtilizeState(Object state)
        {
            this.ChangeLangArea.ParentPageWiew = this;
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion

        /// <summary>
        /// Same web link handling as on the other pages, with the event marked handled only after
        /// the process has been started.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
            e.Handled = true;
        }
    }


    //***********************************************************************************************


    /// <summary>
    /// Interaction logic for InstallExitPageEn.xaml
    /// </summary>
    public partial class InstallExitPageEn : UserControl, ISwitchable
    {
        /// <summary>
        /// Builds the English exit page from InstallExitPageEn.xaml.
        /// </summary>
        public InstallExitPageEn()
        {
            this.InitializeComponent();
        }

        #region ISwitchable Members
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        public void UtilizeState(Object state)
        {
            this.ChangeLangArea.ParentPageWiew = this;
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Unlike the earlier pages, any exception from Process.Start is caught and dropped, so
            // the handler never throws. Because e.Handled is set after the call, a failed start
            // leaves the event unhandled and it keeps routing.
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch { }
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The same catch-all guard covers local path links. A path that cannot be opened ends
            // the handler without setting Handled.
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
                e.Handled = true;
            }
            catch { }
        }
    }

    /// <summary>
    /// Interaction logic for InstallExitPageCz.xaml
    /// </summary>
    public partial class InstallExitPageCz : UserControl, ISwitchable
    {
        /// <summary>
        /// Builds the Czech exit page. Its code matches the English exit page.
        /// </summary>
        public InstallExitPageCz()
        {
            this.InitializeComponent();
        }

        #region ISwitchable Members
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        public void UtilizeState(Object state)
        {
            this.ChangeLangArea.ParentPageWiew = this;
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Exceptions from starting the web link are caught here, as on the English exit page.
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch { }
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
                e.Handled = true;
            }
            catch { }
        }
    }

    /// <summary>
    /// Interaction logic for InstallExitPatchPageEn.xaml
    /// </summary>
    public partial class InstallExitPatchPageEn : UserControl, ISwitchable
    {
        /// <summary>
        /// Builds the English exit page shown for patch installs. Its code matches the other exit
        /// pages.
        /// </summary>
        public InstallExitPatchPageEn()
        {
            this.InitializeComponent();
        }

        #region ISwitchable Members
        public ChangeLangArea ControlChangeLangArea
        {
            get { return this.ChangeLangArea; }
        }

        public NavigateArea ControlNavigateArea
        {
            get { return this.NavigateArea; }
        }

        /// <summary>
        /// Updates the language area on every call, like the other pages.
        /// </summary>
        public void UtilizeState(Object state)
        {
            this.ChangeLangArea.ParentPageWiew = this;
            Switcher.SelectByTag(this.ChangeLangArea.cbLanguage, Switcher.UserUiLanguage);
        }

        public void ChangeLanguage(string strLanguage)
        {
        }
        #endregion
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // If Process.Start throws for this link, the exception is dropped and Handled stays
            // false.
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch { }
        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // A local path that cannot be opened is handled the same way: the exception is dropped
            // and the event is not marked handled.
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
                e.Handled = true;
            }
            catch { }
        }
    }
}
