/*
 * Drives page navigation and UI language for the setup window, all through static state.
 * Switch(PageName) builds the page for a name, calls UtilizeState(null) on it, navigates
 * pageSwitcher to it and records it as the current page. It then enables Back and Next from its
 * neighbours in ActualSequenceOfPages. Navigation dereferences pageSwitcher, so the window must be
 * assigned before the first switch or it throws NullReferenceException. The Sequence lists define
 * the wizard flows; callers assign one of them to ActualSequenceOfPages. The language part picks a
 * culture, merges the matching resource dictionary into the window and the current page, and
 * refreshes the view model texts.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Windows;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Setup.Bootstrapper
{
    /// <summary>
    /// Static methods are no allowed to be implement dpendency propeties
    /// because you need to call the non-static DependencyProperty.Register
    /// by a class instance.
    /// </summary>
    public static class Switcher
    {
        // reference to window object
        public static MainWindow pageSwitcher = null;

        #region Static private real navigation methods

        /// <summary>
        /// Real switching to new page
        /// </summary>
        /// <param name="newPage">one new page from pages</param>
        private static void Switch(UserControl newPage)
        {
            // Throws NullReferenceException if pageSwitcher has not been assigned yet.
            pageSwitcher.Navigate(newPage);
        }

        /// <summary>
        /// Switching with additional passed state many pages
        /// </summary>
        /// <param name="newPage">new page</param>
        /// <param name="state">state for pass with page</param>
        private static void Switch(UserControl newPage, Object state)
        {
            pageSwitcher.Navigate(newPage, state);
        }

        #endregion

        #region PageName manager

        /// <summary>
        /// Creates the page by its name and displays it on screen
        /// </summary>
        /// <param name="newPageName">name of the new page</param>
        public static void Switch(PageName newPageName)
        {
            // newPage stays null for InstallAuthorizePage, InstallYesNoPage and NoPage. For those
            // names nothing happens: no navigation, ActualPage and the recorded name keep their
            // values, and the buttons are not updated.
            UserControl newPage = null;
            switch (newPageName)
            {
                case PageName.EmptyPage:
                    newPage = new EmptyPage();
                    break;
                case PageName.EmptyPageFull:
                    newPage = new EmptyPageFull();
                    break;
                case PageName.InstallStartPage:
                    newPage = new InstallStartPage();
                    break;
                case PageName.InstallWelcomePage:
                    newPage = new InstallWelcomePage();
                    break;
                case PageName.InstallLicensePage:
                    newPage = new InstallLicensePage();
                    break;
                case PageName.InstallFeaturesPage:
                    newPage = new InstallFeaturesPage();
                    break;
                case PageName.InstallLanguagesPage:
                    newPage = new InstallLanguagesPage();
                    break;
                case PageName.InstallDirPage:
                    newPage = new InstallDirPage();
                    break;
                case PageName.InstallLibraryPage:
                    newPage = new InstallLibraryPage();
                    break;
                case PageName.InstallVerifyReadyPage:
                    newPage = new InstallVerifyReadyPage();
                    break;
                case PageName.InstallProgressPage:
                    newPage = new InstallProgressPage();
                    break;
                case PageName.InstallAuthorizePage:
                    break;
                case PageName.InstallExitPage:
                    // String cases are case-sensitive, so only these exact values pick the Czech
                    // or Polish page. Anything else, null included, gets the English page.
                    switch (QuabevanPlusBA.Model.CkLanguage)
                    {
                        case "cs-CZ":
                        case "sk-sk":
                            newPage = new InstallExitPageCz();
                            break;
                        case "pl-PL":
                            newPage = new InstallExitPagePl();
                            break;
                        default:
                            newPage = new InstallExitPageEn();
                            break;
                    }
                    break;
                case PageName.InstallExitPatchPage:
                    switch (QuabevanPlusBA.Model.CkLanguage)
                    {
                        case "cs-CZ":
                        case "sk-sk":
                            newPage = new InstallExitPatchPageCz();
                            break;
                        case "pl-PL":
                            newPage = new InstallExitPatchPagePl();
                            break;
                        default:
                            newPage = new InstallExitPatchPageEn();
                            break;
                    }
                    break;
                case PageName.InstallMaintenanceWelcomePage:
                    newPage = new InstallMaintenanceWelcomePage();
                    break;
                case PageName.InstallMaintenanceTypePage:
                    switch (QuabevanPlusBA.Model.CkLanguage)
                    {
                        case "cs-CZ":
                        case "sk-sk":
                            newPage = new InstallMaintenanceTypePageCz();
                            break;
                        case "pl-PL":
                            newPage = new InstallMaintenanceTypePagePl();
                            break;
                        default:
                            newPage = new InstallMaintenanceTypePageEn();
                            break;
                    }
                    break;
                case PageName.InstallYesNoPage:
                    break;
                case PageName.InstallFatalErrorPage:
                    newPage = new InstallFatalErrorPage();
                    break;
            }
            if (newPage != null)
            {
                // State is handed to the page before it is shown. Pages that do not implement
                // ISwitchable skip this step.
                var pageSwitchable = newPage as ISwitchable;
                if (pageSwitchable != null)
                    pageSwitchable.UtilizeState(null);
                Switch(newPage);
                // The current page and name are recorded only after navigation returns. If Switch
                // throws, they still describe the previous page.
                ActualPage = newPage;
                _actualPageName = newPageName;
                // Button state is computed from the new name against the sequence that is current
                // at this moment.
                SetBackNextButtonEnable(newPageName);
            }
        }

        /// <summary>
        /// Page to be be displayed on screen
        /// </summary>
        [DefaultValue(null)]
        public static UserControl ActualPage
        {
            get;
            private set;
        }

        /// <summary>
        /// Page to be be displayed on screen
        /// </summary>
        public enum PageName
        {
            NoPage,
            EmptyPage,
            EmptyPageFull,
            InstallStartPage,
            InstallWelcomePage,
            InstallLicensePage,
            InstallFeaturesPage,
            InstallLanguagesPage,
            InstallDirPage,
            InstallLibraryPage,
            InstallVerifyReadyPage,
            InstallProgressPage,
            InstallAuthorizePage,
            InstallExitPage,
            InstallExitPatchPage,
            InstallMaintenanceWelcomePage,
            InstallMaintenanceTypePage,
            InstallYesNoPage,
            InstallFatalErrorPage
        }

        /// <summary>
        /// Identify page to be be displayed on screen
        /// </summary>
        public static PageName ActualPageName
        {
            get { return _actualPageName; }
            // Setting the name navigates. If the name has no page case, the getter keeps returning
            // the previous name.
            set 
            { 
                Switch(value); 
            }
        }
        static PageName _actualPageName = PageName.NoPage;

        /// <summary>
        /// Null until a caller assigns a sequence. The attribute does not set the value.
        /// </summary>
        [DefaultValue(null)]
        public static List<PageName> ActualSequenceOfPages { get; set; }
        /// <summary>
        /// These are shared mutable lists. Assigning one to ActualSequenceOfPages shares the same
        /// list object, so editing the current sequence also changes the static definition.
        /// </summary>
        public static List<PageName> SequenceInstall = new List<PageName>()
        {
            PageName.InstallStartPage,
            PageName.InstallLicensePage,
            PageName.InstallDirPage,
            PageName.InstallVerifyReadyPage
        };
        public static List<PageName> SequenceUpgrade = new List<PageName>()
        {
            PageName.InstallVerifyReadyPage
        };
        public static List<PageName> SequenceModify = new List<PageName>()
        {
            PageName.InstallMaintenanceTypePage,
            PageName.InstallVerifyReadyPage
        };
        public static List<PageName> SequenceRepair = new List<PageName>()
        {
            PageName.InstallMaintenanceTypePage,
            PageName.InstallVerifyReadyPage
        };
        public static List<PageName> SequenceUninstall = new List<PageName>()
        {
            PageName.InstallMaintenanceTypePage,
            PageName.InstallVerifyReadyPage
        };
        public static List<PageName> SequenceUninstallNoBack = new List<PageName>()
        {
            PageName.InstallVerifyReadyPage
        };
        public static List<PageName> SequenceMaintenance = new List<PageName>()
        {
            PageName.InstallMaintenanceTypePage
        };
        public static List<PageName> SequenceAfterInstall = new List<PageName>()
        {
            PageName.InstallExitPage
        };
        public static List<PageName> SequenceAfterInstallPatch = new List<PageName>()
        {
            PageName.InstallExitPatchPage
        };
        public static List<PageName> SequenceAfterModify = new List<PageName>()
        {
            PageName.InstallExitPage
        };
        public static List<PageName> SequenceAfterRepair = new List<PageName>()
        {
            PageName.InstallExitPage
        };
        public static List<PageName> SequenceAfterUninstall = new List<PageName>()
        {
            PageName.InstallExitPage
        };
        public static List<PageName> SequenceFatalError = new List<PageName>()
        {
            PageName.InstallFatalErrorPage
        };
        #region ActualPageName basic methods
        /// <summary>
        /// Returns NoPage when no sequence is set or the sequence is empty.
        /// </summary>
        public static PageName GetFirstPageName()
        {
            return (ActualSequenceOfPages != null && ActualSequenceOfPages.Count > 0) ? ActualSequenceOfPages[0] : PageName.NoPage;
        }
        public static PageName GetBackPageName(PageName actualPageName)
        {
            PageName backPageName = PageName.NoPage;
            if (ActualSequenceOfPages != null)
            {
                // IndexOf gives -1 for a page missing from the sequence, and that yields NoPage.
                // In SequenceInstall, InstallDirPage sits at index 2, so Back leads to
                // InstallLicensePage.
                int indexActual = ActualSequenceOfPages.IndexOf(actualPageName);
                if (indexActual > 0)
                    backPageName = ActualSequenceOfPages[indexActual - 1];
            }
            return backPageName;
        }
        public static PageName GetNextPageName(PageName actualPageName)
        {
            PageName nextPageName = PageName.NoPage;
            if (ActualSequenceOfPages != null)
            {
                int indexActual = ActualSequenceOfPages.IndexOf(actualPageName);
                // A page missing from the sequence gives index -1, so Next becomes the first
                // entry. For example, InstallStartPage in SequenceModify leads to
                // InstallMaintenanceTypePage. For an empty list Count - 1 is -1, the test fails
                // and NoPage is returned.
                if (indexActual < ActualSequenceOfPages.Count - 1)
                    nextPageName = ActualSequenceOfPages[indexActual + 1];
            }
            return nextPageName;
        }
        public static void SetBackNextButtonEnable(PageName actualPageName)
        {
            // A button is enabled exactly when a neighbour exists. In the one-page SequenceUpgrade
            // both Back and Next end up disabled.
            QuabevanPlusBA.MainViewModel.IsButtonBackEnable = (GetBackPageName(actualPageName) != PageName.NoPage);
            QuabevanPlusBA.MainViewModel.IsButtonNextEnable = (GetNextPageName(actualPageName) != PageName.NoPage);
        }
        #endregion
        #endregion

        #region Language manager
        /// <summary>
        /// Set by ChangeLanguage once its dictionary has loaded.
        /// </summary>
        public static String UserUiLanguage
        {
            get;
            set;
        }

        public static String GetSystemLanguage()
        {
            string result = "";
            // Looks for an exact, case-sensitive match of the current UI culture name against
            // InstallDefine.supportLanguages.
            foreach (string supportLanguage in InstallDefine.supportLanguages)
            {
                if (supportLanguage.Equals(CultureInfo.CurrentUICulture.Name))
                {
                    result = CultureInfo.CurrentUICulture.Name;
                    break;
                }
            }
            // Slovak cultures named "sk-SK" or "sk" become cs-CZ whether or not they matched
            // above. Any other culture with no match falls back to en-US.
            if (string.Equals(CultureInfo.CurrentUICulture.Name, "sk-SK") || string.Equals(CultureInfo.CurrentUICulture.Name, "sk"))
                result = "cs-CZ";
            if (string.IsNullOrEmpty(result))
                result = "en-US";
            return result;
        }
        
        public static void ChangeLanguage(String language, UserControl pageView)
        {
            try
            {
                // A fresh dictionary is added on each call; earlier ones are never removed.
                // Repeated calls stack dictionaries, and WPF resolves a key from the last merged
                // one.
                ResourceDictionary resources = new ResourceDictionary();
                switch (language)
                {
          case "cs-CZ":
          case "sk-sk":
            // Assigning Source loads the dictionary at once. If the resource cannot be loaded, the
            // throw skips everything below it, so nothing is merged and UserUiLanguage keeps its
            // old value.
            resources.Source = new Uri("pack://application:,,,/MimeVan;component/Resources\\Lang.cs-CZ.xaml", UriKind.Absolute);
                        break;
        case "pl-PL":
            resources.Source = new Uri("pack://application:,,,/MimeVan;component/Resources\\Lang.pl-PL.xaml", UriKind.Absolute);
                        break;
                    default:
            resources.Source = new Uri("pack://application:,,,/MimeVan;component/Resources\\Lang.en-US.xaml", UriKind.Absolute);
          break;
                };
                // Stores the requested string, not the resource file chosen. An unknown language
                // is stored as given even though English resources are loaded.
                UserUiLanguage = language;
                if (pageSwitcher != null)
                    pageSwitcher.Resources.MergedDictionaries.Add(resources);
                if (pageView != null)
                {
                    pageView.Resources.MergedDictionaries.Add(resources);
                    var pageSwitchable = pageView as ISwitchable;
                    // These areas get their own copy of the merge in addition to the page itself.
                    if (pageSwitchable != null && pageSwitchable.ControlChangeLangArea != null)
                        pageSwitchable.ControlChangeLangArea.Resources.MergedDictionaries.Add(resources);
                    if (pageSwitchable != null && pageSwitchable.ControlNavigateArea != null)
                        pageSwitchable.ControlNavigateArea.Resources.MergedDictionaries.Add(resources);
                }
                // Both refreshes run only when loading and merging succeeded; an exception earlier
                // skips them.
                QuabevanPlusBA.MainViewModel.SetTextPropsByUserAction(QuabevanPlusBA.MainViewModel.UserAction);

                QuabevanPlusBA.MainViewModel.SetHyperlinksProps();
            }
            catch (ArgumentNullException e)
            {
                // Errors are only logged. The caller gets no signal that the language change
                // failed.
                QuabevanPlusBA.Log(LogLevel.Error, "ArgumentNullException - ChangeLanguage >> " + e.Message);
            }
            catch (UriFormatException e)
            {
                QuabevanPlusBA.Log(LogLevel.Error, "UriFormatException - ChangeLanguage >> " + e.Message);
            }
            catch (Exception e)
            {
                QuabevanPlusBA.Log(LogLevel.Error, "Exception - ChangeLanguage >> " + e.Message);
            }
        }
        
        public static String GetLangSubdir(String language)
        {
            string result = "";
            // "sk-sk" gets its own "Sk" folder here, while ChangeLanguage shares the Czech
            // resources for it. Any other value, null included, maps to "En".
            switch (language)
            {
        case "cs-CZ":
          result = "Cs";
                    break;
        case "pl-PL":
          result = "Pl";
          break;
        case "sk-sk":
          result = "Sk";
          break;
                default:
          result = "En";
          break;
            };
            return result;
        }
        public static String GetLicenceFile(String language)
        {
            // Finds the directory of the executing assembly by turning its CodeBase URI into a
            // local path.
            string dirSettings = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

            // The file name comes from the window's resources, so it follows the language
            // dictionaries merged by ChangeLanguage. FindResource throws when the key is not
            // found.
            string fileNameLicence = pageSwitcher.FindResource("FileName_LicenceAgreementHtm") as string;

            return Path.Combine(dirSettings, fileNameLicence);
        }
        public static String CombinePathAssembly(String fileName)
        {
            string dirSettings = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string pathToFile = Path.Combine(dirSettings, fileName);

            return string.Format("file://{0}", pathToFile);
        }
        #endregion

        /// <summary>
        /// Extension method that selects the first item whose Tag equals the given tag. Every item
        /// must be a ComboBoxItem for the foreach cast. With no match, the selection stays
        /// unchanged.
        /// </summary>
        public static void SelectByTag(this ComboBox comboBox, string tag)
        {
            foreach (ComboBoxItem item in comboBox.Items)
            {
                if (item.Tag.Equals(tag))
                {
                    comboBox.SelectedItem = item;
                    break;
                }
            }
        }
    }
}
