/*
 * Backs the setup wizard window with the texts, checkbox states, visibility flags and commands its
 * pages bind to, and hands navigation to Switcher and engine work to the static QuabevanPlusBA
 * class. Page texts come from resource keys through GetTextFromRes and are rebuilt by
 * SetTextPropsByUserAction on each UserAction assignment. Document and web links are set
 * separately by SetHyperlinksProps. Each language pick refreshes the feature checkbox, the
 * validity flags and the default library folder held in QuabevanPlusBA.Model. Saved choices move
 * between InstallationViewModel and these properties through FeatureCheckedStateToUi and
 * FeatureCheckedStateFromUi. Commands are built lazily and either step through
 * Switcher.ActualSequenceOfPages or replace it with a fresh copy of a template sequence.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows;
using System.ComponentModel;
using System.Windows.Forms;

namespace Setup.Bootstrapper
{
    /// <summary>
    /// Every bindable setter here raises its notification through the lambda form of
    /// RaisePropertyChanged, which reads the property name from the expression. It raises the
    /// notification even when the new value equals the old one, so repeated assignments still
    /// refresh bindings.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// DefaultValue from System.ComponentModel is only metadata for designers and serializers
        /// and initializes nothing. The real start values are the C# defaults or the field
        /// initializers. Bootstrapper is assigned once, as the last step of the constructor,
        /// through its private setter.
        /// </summary>
        [DefaultValue(null)]
        public BootstrapperApplication Bootstrapper { get; private set; }
        /// <summary>
        /// A window handle assigned from outside this class. Nothing here writes it, so it stays
        /// IntPtr.Zero until a caller sets it.
        /// </summary>
        [DefaultValue(0)]
        public IntPtr ViewWindowHandle { get; set; }

        /// <summary>
        /// The initializer writes the field directly and does not go through the UserAction setter,
        /// so no text refresh runs at construction. Every text property stays null until UserAction
        /// is first assigned or SetTextPropsByUserAction is called directly.
        /// </summary>
        private LaunchAction userAction = LaunchAction.Unknown;
        /// <summary>
        /// InstallationViewModel is the source of InstallState and of the saved checkbox states. It
        /// also computes default library paths and package request states for this class. Its
        /// private setter means it is fixed once the constructor has run.
        /// </summary>
        [DefaultValue(null)]
        public InstallationViewModel InstallationViewModel { get; private set; }
        /// <summary>
        /// Like InstallationViewModel, it gets a back reference to this instance and is never
        /// replaced, whatever later happens to UserAction or the page sequence.
        /// </summary>
        [DefaultValue(null)]
        public ProgressViewModel ProgressViewModel { get; private set; }

        /// <summary>
        /// Every assignment, even of the same value, recomputes all localized texts through
        /// SetTextPropsByUserAction.
        /// </summary>
        public LaunchAction UserAction
        {
            get { return userAction; }
            set
            {
                userAction = value;
                SetTextPropsByUserAction(value);
            }
        }

        /// <summary>
        /// These are plain auto-properties with no change notification. SetTextPropsByUserAction
        /// reads Canceled through QuabevanPlusBA.MainViewModel, so Canceled has to be true before
        /// the next UserAction assignment for the fatal error page to show the cancel text.
        /// </summary>
        [DefaultValue(false)]
        public bool Canceled { get; set; }
        /// <summary>
        /// ExitExecute sets this to true while the engine is applying. Nothing in this class sets
        /// it back to false.
        /// </summary>
        [DefaultValue(false)]
        public bool Waiting { get; set; }

        /// <summary>
        /// The child view models receive this instance before Bootstrapper is set. They must not
        /// read Bootstrapper from their constructors.
        /// </summary>
        public MainViewModel(BootstrapperApplication bootstrapper)
        {
            InstallationViewModel = new InstallationViewModel(this);
            ProgressViewModel = new ProgressViewModel(this);
            // The private setter raises no notification. The property is written nowhere else in
            // the class, so it keeps the bootstrapper passed in for the life of the object.
            Bootstrapper = bootstrapper;
        }
        #region Commands





        #endregion

        #region BalDialog Properties
        /// <summary>
        /// BackExecute and NextExecute do not read this flag or IsButtonNextEnable. The flags only
        /// affect whatever binds to them and do not block navigation in code.
        /// </summary>
        private bool isButtonBackEnable;
        public bool IsButtonBackEnable
        {
            get { return isButtonBackEnable; }
            set
            {
                isButtonBackEnable = value;
                RaisePropertyChanged(() => IsButtonBackEnable);
            }
        }

        /// <summary>
        /// Same pattern as IsButtonBackEnable. It starts false, the bool default, until something
        /// assigns it.
        /// </summary>
        private bool isButtonNextEnable;
        public bool IsButtonNextEnable
        {
            get { return isButtonNextEnable; }
            set
            {
                isButtonNextEnable = value;
                RaisePropertyChanged(() => IsButtonNextEnable);
            }
        }

        /// <summary>
        /// This setter raises no change notification, so bound controls are not told when it
        /// changes in code.
        /// </summary>
        private string comboLanguage;
        public string ComboLanguage
        {
            get { return comboLanguage; }
            set
            {
                comboLanguage = value;
            }
        }

        /// <summary>
        /// The text properties from here down to TextThanks_InstallExitPage have private setters,
        /// and SetTextPropsByUserAction is the only code that assigns them. Each value is a
        /// resource string that has passed through the engine's FormatString, or the bare key when
        /// the lookup fails.
        /// </summary>
        private string textButton_StartAction;
        public string TextButton_StartAction
        {
            get { return textButton_StartAction; }
            private set
            {
                textButton_StartAction = value;
                RaisePropertyChanged(() => TextButton_StartAction);
            }
        }

        /// <summary>
        /// ExitExecute also uses this title as the caption of the cancel confirmation box, reading
        /// it through QuabevanPlusBA.MainViewModel.
        /// </summary>
        private string textTitleMain;
        public string TextTitleMain
        {
            get { return textTitleMain; }
            private set
            {
                textTitleMain = value;
                RaisePropertyChanged(() => TextTitleMain);
            }
        }

        /// <summary>
        /// The welcome page texts do not depend on the chosen action. They are reloaded on every
        /// refresh, including one triggered by the Unknown action.
        /// </summary>
        private string textTitle_InstallWelcomePage;
        public string TextTitle_InstallWelcomePage
        {
            get { return textTitle_InstallWelcomePage; }
            private set
            {
                textTitle_InstallWelcomePage = value;
                RaisePropertyChanged(() => TextTitle_InstallWelcomePage);
            }
        }

        private string textMessage_InstallWelcomePage;
        public string TextMessage_InstallWelcomePage
        {
            get { return textMessage_InstallWelcomePage; }
            private set
            {
                textMessage_InstallWelcomePage = value;
                RaisePropertyChanged(() => TextMessage_InstallWelcomePage);
            }
        }

        /// <summary>
        /// The maintenance welcome texts are reloaded on each refresh, unconditionally, like the
        /// plain welcome texts.
        /// </summary>
        private string textTitle_InstallMaintenanceWelcomePage;
        public string TextTitle_InstallMaintenanceWelcomePage
        {
            get { return textTitle_InstallMaintenanceWelcomePage; }
            private set
            {
                textTitle_InstallMaintenanceWelcomePage = value;
                RaisePropertyChanged(() => TextTitle_InstallMaintenanceWelcomePage);
            }
        }

        private string textMessage_InstallMaintenanceWelcomePage;
        public string TextMessage_InstallMaintenanceWelcomePage
        {
            get { return textMessage_InstallMaintenanceWelcomePage; }
            private set
            {
                textMessage_InstallMaintenanceWelcomePage = value;
                RaisePropertyChanged(() => TextMessage_InstallMaintenanceWelcomePage);
            }
        }

        /// <summary>
        /// The maintenance type page has only a title property. Its choices are the
        /// InstallModifyCommand, InstallRepairCommand and InstallRemoveCommand commands further
        /// down.
        /// </summary>
        private string textTitle_InstallMaintenanceTypePage;
        public string TextTitle_InstallMaintenanceTypePage
        {
            get { return textTitle_InstallMaintenanceTypePage; }
            private set
            {
                textTitle_InstallMaintenanceTypePage = value;
                RaisePropertyChanged(() => TextTitle_InstallMaintenanceTypePage);
            }
        }

        private string textTitle_InstallLicensePage;
        public string TextTitle_InstallLicensePage
        {
            get { return textTitle_InstallLicensePage; }
            private set
            {
                textTitle_InstallLicensePage = value;
                RaisePropertyChanged(() => TextTitle_InstallLicensePage);
            }
        }

        /// <summary>
        /// The directory page texts do not depend on the action. The path shown with them comes
        /// from InstallDirectory, which expands engine variables.
        /// </summary>
        private string textTitle_InstallDirPage;
        public string TextTitle_InstallDirPage
        {
            get { return textTitle_InstallDirPage; }
            private set
            {
                textTitle_InstallDirPage = value;
                RaisePropertyChanged(() => TextTitle_InstallDirPage);
            }
        }

        private string textMessage_InstallDirPage;
        public string TextMessage_InstallDirPage
        {
            get { return textMessage_InstallDirPage; }
            private set
            {
                textMessage_InstallDirPage = value;
                RaisePropertyChanged(() => TextMessage_InstallDirPage);
            }
        }

        /// <summary>
        /// The library page texts are loaded on every refresh, whether or not the library page is
        /// in the current sequence. That way they are ready when InstallLibraryPageExecute inserts
        /// the page.
        /// </summary>
        private string textTitle_InstallLibraryPage;
        public string TextTitle_InstallLibraryPage
        {
            get { return textTitle_InstallLibraryPage; }
            private set
            {
                textTitle_InstallLibraryPage = value;
                RaisePropertyChanged(() => TextTitle_InstallLibraryPage);
            }
        }

        private string textMessage_InstallLibraryPage;
        public string TextMessage_InstallLibraryPage
        {
            get { return textMessage_InstallLibraryPage; }
            private set
            {
                textMessage_InstallLibraryPage = value;
                RaisePropertyChanged(() => TextMessage_InstallLibraryPage);
            }
        }

        private string textTitle_InstallFeaturesPage;
        public string TextTitle_InstallFeaturesPage
        {
            get { return textTitle_InstallFeaturesPage; }
            private set
            {
                textTitle_InstallFeaturesPage = value;
                RaisePropertyChanged(() => TextTitle_InstallFeaturesPage);
            }
        }

        private string textMessage_InstallFeaturesPage;
        public string TextMessage_InstallFeaturesPage
        {
            get { return textMessage_InstallFeaturesPage; }
            private set
            {
                textMessage_InstallFeaturesPage = value;
                RaisePropertyChanged(() => TextMessage_InstallFeaturesPage);
            }
        }

        /// <summary>
        /// The languages page texts are static per refresh. Which language is checked has no effect
        /// on them, only on the library folder.
        /// </summary>
        private string textTitle_InstallLanguagesPage;
        public string TextTitle_InstallLanguagesPage
        {
            get { return textTitle_InstallLanguagesPage; }
            private set
            {
                textTitle_InstallLanguagesPage = value;
                RaisePropertyChanged(() => TextTitle_InstallLanguagesPage);
            }
        }

        private string textMessage_InstallLanguagesPage;
        public string TextMessage_InstallLanguagesPage
        {
            get { return textMessage_InstallLanguagesPage; }
            private set
            {
                textMessage_InstallLanguagesPage = value;
                RaisePropertyChanged(() => TextMessage_InstallLanguagesPage);
            }
        }

        /// <summary>
        /// The verify page title and message depend on the action and, for Install and Uninstall,
        /// on the hotfix and service pack flags of the bundle model. When the action is Unknown
        /// they keep their previous values.
        /// </summary>
        private string textTitle_InstallVerifyReadyPage;
        public string TextTitle_InstallVerifyReadyPage
        {
            get { return textTitle_InstallVerifyReadyPage; }
            private set
            {
                textTitle_InstallVerifyReadyPage = value;
                RaisePropertyChanged(() => TextTitle_InstallVerifyReadyPage);
            }
        }

        private string textMessage_InstallVerifyReadyPage;
        public string TextMessage_InstallVerifyReadyPage
        {
            get { return textMessage_InstallVerifyReadyPage; }
            private set
            {
                textMessage_InstallVerifyReadyPage = value;
                RaisePropertyChanged(() => TextMessage_InstallVerifyReadyPage);
            }
        }

        /// <summary>
        /// The progress texts are chosen per action. Install and Uninstall use their own keys
        /// whatever the bundle kind is.
        /// </summary>
        private string textTitle_InstallProgressPage;
        public string TextTitle_InstallProgressPage
        {
            get { return textTitle_InstallProgressPage; }
            private set
            {
                textTitle_InstallProgressPage = value;
                RaisePropertyChanged(() => TextTitle_InstallProgressPage);
            }
        }

        private string textMessage_InstallProgressPage;
        public string TextMessage_InstallProgressPage
        {
            get { return textMessage_InstallProgressPage; }
            private set
            {
                textMessage_InstallProgressPage = value;
                RaisePropertyChanged(() => TextMessage_InstallProgressPage);
            }
        }

        /// <summary>
        /// The fatal error title uses the same key every time. Only the message below varies,
        /// chosen from the cancel flag and InstallState.
        /// </summary>
        private string textTitle_InstallFatalErrorPage;
        public string TextTitle_InstallFatalErrorPage
        {
            get { return textTitle_InstallFatalErrorPage; }
            private set
            {
                textTitle_InstallFatalErrorPage = value;
                RaisePropertyChanged(() => TextTitle_InstallFatalErrorPage);
            }
        }

        private string textMessage_InstallFatalErrorPage;
        public string TextMessage_InstallFatalErrorPage
        {
            get { return textMessage_InstallFatalErrorPage; }
            private set
            {
                textMessage_InstallFatalErrorPage = value;
                RaisePropertyChanged(() => TextMessage_InstallFatalErrorPage);
            }
        }

        /// <summary>
        /// The exit page title and message follow the same branching by bundle kind as the verify
        /// page for Install and Uninstall. Modify and Repair reuse the plain install exit keys.
        /// </summary>
        private string textTitle_InstallExitPage;
        public string TextTitle_InstallExitPage
        {
            get { return textTitle_InstallExitPage; }
            private set
            {
                textTitle_InstallExitPage = value;
                RaisePropertyChanged(() => TextTitle_InstallExitPage);
            }
        }

        private string textMessage_InstallExitPage;
        public string TextMessage_InstallExitPage
        {
            get { return textMessage_InstallExitPage; }
            private set
            {
                textMessage_InstallExitPage = value;
                RaisePropertyChanged(() => TextMessage_InstallExitPage);
            }
        }

        /// <summary>
        /// Install, Modify and Repair all load the same thanks key, and Uninstall loads a separate
        /// one.
        /// </summary>
        private string textThanks_InstallExitPage;
        public string TextThanks_InstallExitPage
        {
            get { return textThanks_InstallExitPage; }
            private set
            {
                textThanks_InstallExitPage = value;
                RaisePropertyChanged(() => TextThanks_InstallExitPage);
            }
        }

        /// <summary>
        /// The three language enable flags start true, and nothing in this class changes them. The
        /// checked state lives in the IsCheckedState_Lang properties instead.
        /// </summary>
        private bool isEnabled_LangCz = true;
        public bool IsEnabled_LangCz
        {
            get { return isEnabled_LangCz; }
            set
            {
                isEnabled_LangCz = value;
                RaisePropertyChanged(() => IsEnabled_LangCz);
            }
        }

        private bool isEnabled_LangEn = true;
        public bool IsEnabled_LangEn
        {
            get { return isEnabled_LangEn; }
            set
            {
                isEnabled_LangEn = value;
                RaisePropertyChanged(() => IsEnabled_LangEn);
            }
        }

        private bool isEnabled_LangPl = true;
        public bool IsEnabled_LangPl
        {
            get { return isEnabled_LangPl; }
            set
            {
                isEnabled_LangPl = value;
                RaisePropertyChanged(() => IsEnabled_LangPl);
            }
        }

        /// <summary>
        /// This starts true, and FeatureCheckedStateByLang only ever sets it to true again. Any
        /// false value must come from a caller outside this class.
        /// </summary>
        private bool isEnabled_CkRc = true;
        public bool IsEnabled_CkRc
        {
            get { return isEnabled_CkRc; }
            set
            {
                isEnabled_CkRc = value;
                RaisePropertyChanged(() => IsEnabled_CkRc);
            }
        }

        /// <summary>
        /// Changing the feature also re-evaluates IsValidCheckedFeature and enables the library
        /// button while the feature is checked.
        /// </summary>
        private bool isCheckedState_CkRc = false;
        public bool IsCheckedState_CkRc
        {
            get { return isCheckedState_CkRc; }
            set
            {
                isCheckedState_CkRc = value;
                RaisePropertyChanged(() => IsCheckedState_CkRc);
                // IsValidCheckedFeature has no backing field and is read straight from this flag.
                // Its notification is raised here, after the assignment, so listeners read the new
                // value.
                RaisePropertyChanged(() => IsValidCheckedFeature);
                // Runs after both notifications, so the library button's enable state changes in
                // the same call as the checkbox.
                OnFeatureCheckedState();

            }
        }

        private bool isCheckedState_LangCz = false;
        public bool IsCheckedState_LangCz
        {
            get { return isCheckedState_LangCz; }
            set
            {
                // Only a true value is acted on; assigning false is ignored. A language is cleared
                // only by checking another one, so at most one of the four language flags is ever
                // true.
                if (value == true)
                {
                    //Zajistime ze je vybran jen nejvic jeden jazyk!
                    isCheckedState_LangCz = value;
                    // Write the backing fields directly, not the other setters, so the sibling
                    // setters do not run their own clearing and side effects again. The change
                    // notifications below then refresh all four boxes at once.
                    isCheckedState_LangEn = false;
                    isCheckedState_LangPl = false;
                    isCheckedState_LangSk = false;
                    // All four notifications are raised only after all four fields are written. A
                    // handler reacting to any one of them therefore sees the final group state,
                    // with a single flag true.
                    RaisePropertyChanged(() => IsCheckedState_LangCz);
                    RaisePropertyChanged(() => IsCheckedState_LangEn);
                    RaisePropertyChanged(() => IsCheckedState_LangPl);
                    RaisePropertyChanged(() => IsCheckedState_LangSk);
                    RaisePropertyChanged(() => IsValidCheckedLanguage);
                    // Checking a language re-enables the feature checkbox and resets the library
                    // folder to that language's default. Any folder the user picked before is lost
                    // on a language change.
                    FeatureCheckedStateByLang();
                    SetLibraryPathToDefault();
                }
            }
        }

        /// <summary>
        /// Same pattern as IsCheckedState_LangCz, with En as the one flag left true.
        /// </summary>
        private bool isCheckedState_LangEn = false;
        public bool IsCheckedState_LangEn
        {
            get { return isCheckedState_LangEn; }
            set
            {
                // Example: with Cz checked, assigning true here writes Cz false and En true, so
                // IsValidCheckedLanguage counts 1 and returns true. The library folder then resets
                // to the default for the En folder name.
                if (value == true)
                {
                    //Zajistime ze je vybran jen nejvic jeden jazyk!
                    isCheckedState_LangCz = false;
                    isCheckedState_LangEn = value;
                    isCheckedState_LangPl = false;
                    isCheckedState_LangSk = false;
                    RaisePropertyChanged(() => IsCheckedState_LangCz);
                    RaisePropertyChanged(() => IsCheckedState_LangEn);
                    RaisePropertyChanged(() => IsCheckedState_LangPl);
                    RaisePropertyChanged(() => IsCheckedState_LangSk);
                    RaisePropertyChanged(() => IsValidCheckedLanguage);
                    FeatureCheckedStateByLang();
                    SetLibraryPathToDefault();
                }
            }
        }

        /// <summary>
        /// Same pattern as IsCheckedState_LangCz, with Pl as the one flag left true and Pl as the
        /// library folder name.
        /// </summary>
        private bool isCheckedState_LangPl = false;
        public bool IsCheckedState_LangPl
        {
            get { return isCheckedState_LangPl; }
            set
            {
                if (value == true)
                {
                    //Zajistime ze je vybran jen nejvic jeden jazyk!
                    isCheckedState_LangCz = false;
                    isCheckedState_LangEn = false;
                    isCheckedState_LangPl = value;
                    isCheckedState_LangSk = false;
                    RaisePropertyChanged(() => IsCheckedState_LangCz);
                    RaisePropertyChanged(() => IsCheckedState_LangEn);
                    RaisePropertyChanged(() => IsCheckedState_LangPl);
                    RaisePropertyChanged(() => IsCheckedState_LangSk);
                    RaisePropertyChanged(() => IsValidCheckedLanguage);
                    FeatureCheckedStateByLang();
                    SetLibraryPathToDefault();
                }
            }
        }

        /// <summary>
        /// Same pattern as IsCheckedState_LangCz, with Sk as the one flag left true.
        /// SetLibraryPathToDefault maps it to the Sk folder name.
        /// </summary>
        private bool isCheckedState_LangSk = false;
        public bool IsCheckedState_LangSk
        {
            get { return isCheckedState_LangSk; }
            set
            {
                if (value == true)
                {
                    //Zajistime ze je vybran jen nejvic jeden jazyk!
                    isCheckedState_LangCz = false;
                    isCheckedState_LangEn = false;
                    isCheckedState_LangPl = false;
                    isCheckedState_LangSk = value;
                    RaisePropertyChanged(() => IsCheckedState_LangCz);
                    RaisePropertyChanged(() => IsCheckedState_LangEn);
                    RaisePropertyChanged(() => IsCheckedState_LangPl);
                    RaisePropertyChanged(() => IsCheckedState_LangSk);
                    RaisePropertyChanged(() => IsValidCheckedLanguage);
                    FeatureCheckedStateByLang();
                    SetLibraryPathToDefault();
                }
            }
        }

        /// <summary>
        /// The feature page is valid only while the single feature is checked.
        /// </summary>
        public bool IsValidCheckedFeature
        {
            get
            {
                return(IsCheckedState_CkRc);
            }

        }

        /// <summary>
        /// The value is computed on every read from the four backing fields and has no field of its
        /// own. Each language setter raises its notification explicitly, because the getter cannot
        /// announce changes itself.
        /// </summary>
        public bool IsValidCheckedLanguage
        {
            get
            {
                // Exactly one selected language is valid. On start all four flags are false, so
                // the count is 0 and the page is invalid until the user picks one.
                int selectedCount=0;
                if (isCheckedState_LangCz) selectedCount++;
                if (isCheckedState_LangEn) selectedCount++;
                if (isCheckedState_LangPl) selectedCount++;
                if (isCheckedState_LangSk) selectedCount++;
                return(selectedCount==1);
            }

        }

        /// <summary>
        /// This starts true. StartCkSetupExecute does not check it, so it only affects what binds
        /// to it.
        /// </summary>
        private bool enabledBtn_StartSetup = true;
        public bool EnabledBtn_StartSetup
        {
            get { return enabledBtn_StartSetup; }
            set
            {
                enabledBtn_StartSetup = value;
                RaisePropertyChanged(() => EnabledBtn_StartSetup);
            }
        }

        /// <summary>
        /// It starts true even though the feature starts unchecked. It follows the feature only
        /// from the first IsCheckedState_CkRc assignment, which calls OnFeatureCheckedState.
        /// </summary>
        private bool isEnabled_BtnLibrary = true;
        public bool IsEnabled_BtnLibrary
        {
            get { return isEnabled_BtnLibrary; }
            set
            {
                isEnabled_BtnLibrary = value;
                RaisePropertyChanged(() => IsEnabled_BtnLibrary);
            }
        }

        /// <summary>
        /// The end of SetTextPropsByUserAction recomputes this flag and the three flags that
        /// follow. A value set from outside lasts only until the next UserAction assignment.
        /// </summary>
        private bool isVisibleBtn_RunQuabevan = true;
        public bool IsVisibleBtn_RunQuabevan
        {
            get { return isVisibleBtn_RunQuabevan; }
            set
            {
                isVisibleBtn_RunQuabevan = value;
                RaisePropertyChanged(() => IsVisibleBtn_RunQuabevan);
            }
        }

        /// <summary>
        /// This starts true, and each refresh sets it to the opposite of the hyperlinked variant.
        /// Outside a service pack bundle the plain message is shown.
        /// </summary>
        private bool isVisibleTextMessage_InstallVerifyReadyPage = true;
        public bool IsVisibleTextMessage_InstallVerifyReadyPage
        {
            get { return isVisibleTextMessage_InstallVerifyReadyPage; }
            set
            {
                isVisibleTextMessage_InstallVerifyReadyPage = value;
                RaisePropertyChanged(() => IsVisibleTextMessage_InstallVerifyReadyPage);
            }
        }

        /// <summary>
        /// Each refresh sets this from BundleIsServicePack, so it is true only for service pack
        /// bundles.
        /// </summary>
        private bool isVisibleTextMessageHyp_InstallVerifyReadyPage = true;
        public bool IsVisibleTextMessageHyp_InstallVerifyReadyPage
        {
            get { return isVisibleTextMessageHyp_InstallVerifyReadyPage; }
            set
            {
                isVisibleTextMessageHyp_InstallVerifyReadyPage = value;
                RaisePropertyChanged(() => IsVisibleTextMessageHyp_InstallVerifyReadyPage);
            }
        }

        /// <summary>
        /// Each refresh also copies BundleIsServicePack into this flag. The exit page has no
        /// matching flag for a plain message variant.
        /// </summary>
        private bool isVisibleTextMessageHyp_InstallExitPage = true;
        public bool IsVisibleTextMessageHyp_InstallExitPage
        {
            get { return isVisibleTextMessageHyp_InstallExitPage; }
            set
            {
                isVisibleTextMessageHyp_InstallExitPage = value;
                RaisePropertyChanged(() => IsVisibleTextMessageHyp_InstallExitPage);
            }
        }

        /// <summary>
        /// Unlike the verify and exit page flags, neither fatal error visibility flag is assigned
        /// in this class. Both keep their initial true unless a caller changes them.
        /// </summary>
        private bool isVisibleTextMessage_InstallFatalErrorPage = true;
        public bool IsVisibleTextMessage_InstallFatalErrorPage
        {
            get { return isVisibleTextMessage_InstallFatalErrorPage; }
            set
            {
                isVisibleTextMessage_InstallFatalErrorPage = value;
                RaisePropertyChanged(() => IsVisibleTextMessage_InstallFatalErrorPage);
            }
        }

        private bool isVisibleTextMessageHyp_InstallFatalErrorPage = true;
        public bool IsVisibleTextMessageHyp_InstallFatalErrorPage
        {
            get { return isVisibleTextMessageHyp_InstallFatalErrorPage; }
            set
            {
                isVisibleTextMessageHyp_InstallFatalErrorPage = value;
                RaisePropertyChanged(() => IsVisibleTextMessageHyp_InstallFatalErrorPage);
            }
        }

        /// <summary>
        /// Each refresh recomputes this flag. It is false only when the action is Uninstall.
        /// </summary>
        private bool isVisibleBtn_RunAuthorize = true;
        public bool IsVisibleBtn_RunAuthorize
        {
            get { return isVisibleBtn_RunAuthorize; }
            set
            {
                isVisibleBtn_RunAuthorize = value;
                RaisePropertyChanged(() => IsVisibleBtn_RunAuthorize);
            }
        }

        /// <summary>
        /// The UI language selector is always hidden.
        /// </summary>
        public bool IsVisible_UiLanguage
        {
            get
            {
                return (false);
            }

        }

        /// <summary>
        /// The getter returns the engine-expanded path. The setter stores the raw value in the
        /// model, so reads and writes can differ when the value contains variables.
        /// </summary>
        public string InstallDirectory
        {
            get
            {
                return QuabevanPlusBA.Model.Engine.FormatString(QuabevanPlusBA.Model.InstallDirectory);
            }
            set
            {
                QuabevanPlusBA.Model.InstallDirectory = value;
                RaisePropertyChanged(() => InstallDirectory);
            }
        }
        /// <summary>
        /// The getter and setter split the value the same way InstallDirectory does.
        /// DirLibraryChangeExecute reads this property to preselect the folder and writes the
        /// choice back through it.
        /// </summary>
        public string LibraryDirectory
        {
            get
            {
                return QuabevanPlusBA.Model.Engine.FormatString(QuabevanPlusBA.Model.LibraryDirectory);
            }
            set
            {
                QuabevanPlusBA.Model.LibraryDirectory = value;
                RaisePropertyChanged(() => LibraryDirectory);
            }
        }
        /// <summary>
        /// The value passes through unchanged, without engine formatting. After
        /// SetLibraryPathToDefault it holds the name of the default LibraryTypes member.
        /// </summary>
        public string LibraryType
        {
            get
            {
                return QuabevanPlusBA.Model.LibraryType;
            }
            set
            {
                QuabevanPlusBA.Model.LibraryType = value;
                RaisePropertyChanged(() => LibraryType);
            }
        }

        /// <summary>
        /// The two library folder enable flags start true. Nothing in this class changes either of
        /// them.
        /// </summary>
        private bool isEnabledBtn_DirLibraryChange = true;
        public bool IsEnabledBtn_DirLibraryChange
        {
            get { return isEnabledBtn_DirLibraryChange; }
            set
            {
                isEnabledBtn_DirLibraryChange = value;
                RaisePropertyChanged(() => IsEnabledBtn_DirLibraryChange);
            }
        }

        private bool isEnabledText_LibraryDirectory = true;
        public bool IsEnabledText_LibraryDirectory
        {
            get { return isEnabledText_LibraryDirectory; }
            set
            {
                isEnabledText_LibraryDirectory = value;
                RaisePropertyChanged(() => IsEnabledText_LibraryDirectory);
            }
        }

        /// <summary>
        /// The document link properties are written only by SetHyperlinksProps, which builds file
        /// paths relative to the setup assembly. They stay null until that method runs.
        /// </summary>
        private string hyperlinkFile_InstallationGuide;
        public string HyperlinkFile_InstallationGuide
        {
            get { return hyperlinkFile_InstallationGuide; }
            private set
            {
                hyperlinkFile_InstallationGuide = value;
                RaisePropertyChanged(() => HyperlinkFile_InstallationGuide);
            }
        }

        private string hyperlinkFile_InstallationPatch;
        public string HyperlinkFile_InstallationPatch
        {
            get { return hyperlinkFile_InstallationPatch; }
            private set
            {
                hyperlinkFile_InstallationPatch = value;
                RaisePropertyChanged(() => HyperlinkFile_InstallationPatch);
            }
        }

        /// <summary>
        /// Holds the display text for the patch link. It comes from resources but, unlike the link
        /// target, is not combined with a path.
        /// </summary>
        private string strHyperlinkFile_InstallationPatch;
        public string StrHyperlinkFile_InstallationPatch
        {
            get { return strHyperlinkFile_InstallationPatch; }
            private set
            {
                strHyperlinkFile_InstallationPatch = value;
                RaisePropertyChanged(() => StrHyperlinkFile_InstallationPatch);
            }
        }

        private string hyperlinkFile_SysRequirements;
        public string HyperlinkFile_SysRequirements
        {
            get { return hyperlinkFile_SysRequirements; }
            private set
            {
                hyperlinkFile_SysRequirements = value;
                RaisePropertyChanged(() => HyperlinkFile_SysRequirements);
            }
        }

        private string hyperlinkFile_LicenceAgreement;
        public string HyperlinkFile_LicenceAgreement
        {
            get { return hyperlinkFile_LicenceAgreement; }
            private set
            {
                hyperlinkFile_LicenceAgreement = value;
                RaisePropertyChanged(() => HyperlinkFile_LicenceAgreement);
            }
        }

        /// <summary>
        /// The Cz, En and Pl groups of link properties all have private setters and are filled only
        /// with the literal values in SetHyperlinksProps. Each setter raises its own notification.
        /// </summary>
        private string hyperlinkCK_A1_Cz;
        public string HyperlinkCK_A1_Cz
        {
            get { return hyperlinkCK_A1_Cz; }
            private set
            {
                hyperlinkCK_A1_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_A1_Cz);
            }
        }

        private string hyperlinkCK_A2_Cz;
        public string HyperlinkCK_A2_Cz
        {
            get { return hyperlinkCK_A2_Cz; }
            private set
            {
                hyperlinkCK_A2_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_A2_Cz);
            }
        }

        private string hyperlinkCK_A3_Cz;
        public string HyperlinkCK_A3_Cz
        {
            get { return hyperlinkCK_A3_Cz; }
            private set
            {
                hyperlinkCK_A3_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_A3_Cz);
            }
        }

        private string hyperlinkCK_B1_Cz;
        public string HyperlinkCK_B1_Cz
        {
            get { return hyperlinkCK_B1_Cz; }
            private set
            {
                hyperlinkCK_B1_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_B1_Cz);
            }
        }

        private string hyperlinkCK_B2_Cz;
        public string HyperlinkCK_B2_Cz
        {
            get { return hyperlinkCK_B2_Cz; }
            private set
            {
                hyperlinkCK_B2_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_B2_Cz);
            }
        }

        private string hyperlinkCK_B3_Cz;
        public string HyperlinkCK_B3_Cz
        {
            get { return hyperlinkCK_B3_Cz; }
            private set
            {
                hyperlinkCK_B3_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_B3_Cz);
            }
        }

        private string hyperlinkCK_B4_Cz;
        public string HyperlinkCK_B4_Cz
        {
            get { return hyperlinkCK_B4_Cz; }
            private set
            {
                hyperlinkCK_B4_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_B4_Cz);
            }
        }

        private string hyperlinkCK_C1_Cz;
        public string HyperlinkCK_C1_Cz
        {
            get { return hyperlinkCK_C1_Cz; }
            private set
            {
                hyperlinkCK_C1_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_C1_Cz);
            }
        }

        private string hyperlinkCK_C2_Cz;
        public string HyperlinkCK_C2_Cz
        {
            get { return hyperlinkCK_C2_Cz; }
            private set
            {
                hyperlinkCK_C2_Cz = value;
                RaisePropertyChanged(() => HyperlinkCK_C2_Cz);
            }
        }

        /// <summary>
        /// Same layout as the Cz group, with the En ending.
        /// </summary>
        private string hyperlinkCK_A1_En;
        public string HyperlinkCK_A1_En
        {
            get { return hyperlinkCK_A1_En; }
            private set
            {
                hyperlinkCK_A1_En = value;
                RaisePropertyChanged(() => HyperlinkCK_A1_En);
            }
        }

        private string hyperlinkCK_A2_En;
        public string HyperlinkCK_A2_En
        {
            get { return hyperlinkCK_A2_En; }
            private set
            {
                hyperlinkCK_A2_En = value;
                RaisePropertyChanged(() => HyperlinkCK_A2_En);
            }
        }

        private string hyperlinkCK_A3_En;
        public string HyperlinkCK_A3_En
        {
            get { return hyperlinkCK_A3_En; }
            private set
            {
                hyperlinkCK_A3_En = value;
                RaisePropertyChanged(() => HyperlinkCK_A3_En);
            }
        }

        private string hyperlinkCK_B1_En;
        public string HyperlinkCK_B1_En
        {
            get { return hyperlinkCK_B1_En; }
            private set
            {
                hyperlinkCK_B1_En = value;
                RaisePropertyChanged(() => HyperlinkCK_B1_En);
            }
        }

        private string hyperlinkCK_B2_En;
        public string HyperlinkCK_B2_En
        {
            get { return hyperlinkCK_B2_En; }
            private set
            {
                hyperlinkCK_B2_En = value;
                RaisePropertyChanged(() => HyperlinkCK_B2_En);
            }
        }

        private string hyperlinkCK_B3_En;
        public string HyperlinkCK_B3_En
        {
            get { return hyperlinkCK_B3_En; }
            private set
            {
                hyperlinkCK_B3_En = value;
                RaisePropertyChanged(() => HyperlinkCK_B3_En);
            }
        }

        private string hyperlinkCK_B4_En;
        public string HyperlinkCK_B4_En
        {
            get { return hyperlinkCK_B4_En; }
            private set
            {
                hyperlinkCK_B4_En = value;
                RaisePropertyChanged(() => HyperlinkCK_B4_En);
            }
        }

        private string hyperlinkCK_C1_En;
        public string HyperlinkCK_C1_En
        {
            get { return hyperlinkCK_C1_En; }
            private set
            {
                hyperlinkCK_C1_En = value;
                RaisePropertyChanged(() => HyperlinkCK_C1_En);
            }
        }

        private string hyperlinkCK_C2_En;
        public string HyperlinkCK_C2_En
        {
            get { return hyperlinkCK_C2_En; }
            private set
            {
                hyperlinkCK_C2_En = value;
                RaisePropertyChanged(() => HyperlinkCK_C2_En);
            }
        }

        /// <summary>
        /// Same layout as the Cz group, with the Pl ending.
        /// </summary>
        private string hyperlinkCK_A1_Pl;
        public string HyperlinkCK_A1_Pl
        {
            get { return hyperlinkCK_A1_Pl; }
            private set
            {
                hyperlinkCK_A1_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_A1_Pl);
            }
        }

        private string hyperlinkCK_A2_Pl;
        public string HyperlinkCK_A2_Pl
        {
            get { return hyperlinkCK_A2_Pl; }
            private set
            {
                hyperlinkCK_A2_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_A2_Pl);
            }
        }

        private string hyperlinkCK_A3_Pl;
        public string HyperlinkCK_A3_Pl
        {
            get { return hyperlinkCK_A3_Pl; }
            private set
            {
                hyperlinkCK_A3_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_A3_Pl);
            }
        }

        private string hyperlinkCK_B1_Pl;
        public string HyperlinkCK_B1_Pl
        {
            get { return hyperlinkCK_B1_Pl; }
            private set
            {
                hyperlinkCK_B1_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_B1_Pl);
            }
        }

        private string hyperlinkCK_B2_Pl;
        public string HyperlinkCK_B2_Pl
        {
            get { return hyperlinkCK_B2_Pl; }
            private set
            {
                hyperlinkCK_B2_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_B2_Pl);
            }
        }

        private string hyperlinkCK_B3_Pl;
        public string HyperlinkCK_B3_Pl
        {
            get { return hyperlinkCK_B3_Pl; }
            private set
            {
                hyperlinkCK_B3_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_B3_Pl);
            }
        }

        private string hyperlinkCK_B4_Pl;
        public string HyperlinkCK_B4_Pl
        {
            get { return hyperlinkCK_B4_Pl; }
            private set
            {
                hyperlinkCK_B4_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_B4_Pl);
            }
        }

        private string hyperlinkCK_C1_Pl;
        public string HyperlinkCK_C1_Pl
        {
            get { return hyperlinkCK_C1_Pl; }
            private set
            {
                hyperlinkCK_C1_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_C1_Pl);
            }
        }

        private string hyperlinkCK_C2_Pl;
        public string HyperlinkCK_C2_Pl
        {
            get { return hyperlinkCK_C2_Pl; }
            private set
            {
                hyperlinkCK_C2_Pl = value;
                RaisePropertyChanged(() => HyperlinkCK_C2_Pl);
            }
        }
        #endregion

        /// <summary>
        /// Backing fields for the commands in the Commands region. Each stays null until its
        /// property is first read, then holds the single instance that is returned from then on.
        /// </summary>
        RelayCommand backCommand;
        RelayCommand nextCommand;
        RelayCommand startCkSetupCommand;
        RelayCommand exitCommand;
        RelayCommand minimizeCommand;
        RelayCommand endCommand;
        RelayCommand startInstallCommand;
        RelayCommand installModifyCommand;
        RelayCommand installRepairCommand;
        RelayCommand installRemoveCommand;
        RelayCommand installAbSoftlockCommand;
        RelayCommand runQuabevanCommand;
        RelayCommand runAuthorizeCommand;
        RelayCommand dirChangeCommand;
        RelayCommand dirLibraryChangeCommand;
        RelayCommand installLibraryPageCommand;

        /// <summary>
        /// StartCkSetupCommand runs this. It reads InstallationViewModel.InstallState at the moment
        /// of the click, so it acts on whatever detection result is stored by then.
        /// </summary>
        private void StartCkSetupExecute()
        {
            // Ready-to-install just advances a page. The unsupported and hotfix detection states
            // replace the page flow with the fatal error sequence. Every other state does nothing.
            switch (this.InstallationViewModel.InstallState)
            {
                case InstallationViewModel.InstallationState.dsInst_ReadyToInstall:
                    {
                        // It advances within the sequence that is already active. Ready-to-install
                        // does not swap sequences the way the fatal branch does.
                        NextExecute();
                    }
                    break;

                case InstallationViewModel.InstallationState.Failed_UnsupportedSystem:
                case InstallationViewModel.InstallationState.dsHotfix_Uninstall:
                case InstallationViewModel.InstallationState.dsHotfix_NoDetectedBaseVersion:
                case InstallationViewModel.InstallationState.dsHotfix_DetectedPresent:
                case InstallationViewModel.InstallationState.dsHotfix_DetectedActualBaseVersion:
                case InstallationViewModel.InstallationState.dsHotfix_DetectedNewerBaseVersion:
                    {
                        // Reset to Unknown before switching pages, so the setter refreshes the
                        // texts, including the fatal error message for the current state.
                        UserAction = LaunchAction.Unknown;
                        // Copy the template, because the library page command inserts into the
                        // active list in place.
                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceFatalError);
                        // The first page is taken from the newly assigned list. The fatal error
                        // sequence therefore starts at its beginning wherever the user was.
                        Switcher.ActualPageName = Switcher.GetFirstPageName();
                    }
                    break;

                default:
                    break;
            }
            return;
        }
        /// <summary>
        /// Steps back one entry in Switcher.ActualSequenceOfPages. After a sequence swap or an
        /// inserted library page, the back target follows the new list.
        /// </summary>
        private void BackExecute()
        {
            Switcher.ActualPageName = Switcher.GetBackPageName(Switcher.ActualPageName);
        }
        /// <summary>
        /// Steps forward one entry in the active sequence. StartCkSetupExecute also calls it for
        /// the ready-to-install state.
        /// </summary>
        private void NextExecute()
        {
            Switcher.ActualPageName = Switcher.GetNextPageName(Switcher.ActualPageName);
        }
        private void ExitExecute()
        {
            // While the engine is applying, the window is not closed. Waiting is only set, under a
            // lock, for whatever reads it during apply. In every other state the user must confirm
            // before the dispatcher shuts down.
            if (this.InstallationViewModel.InstallState == InstallationViewModel.InstallationState.Applying)
            {
                // Takes this object's monitor only around the write. Nothing else is done in the
                // Applying state, so the window stays open.
                lock (this)
                {
                    Waiting = true;
                }
            }
            else
            {
                // The confirmation box is owned by QuabevanPlusBA.View and shows a resource
                // question text. Only Yes shuts down; No leaves setup running.
                if (System.Windows.MessageBox.Show(QuabevanPlusBA.View, GetTextFromRes("StrQuestionCancelInstallation"), QuabevanPlusBA.MainViewModel.TextTitleMain, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    // InvokeShutdown stops the bootstrapper dispatcher, which ends its message
                    // loop.
                    QuabevanPlusBA.BootstrapperDispatcher.InvokeShutdown();
                }
            }
        }
        /// <summary>
        /// Skips both the Applying check and the confirmation that ExitExecute makes, and shuts the
        /// dispatcher down straight away.
        /// </summary>
        private void EndExecute()
        {
            QuabevanPlusBA.BootstrapperDispatcher.InvokeShutdown();
        }
        private void DirChangeExecute()
        {
            // The folder dialog is shown synchronously on the bootstrapper dispatcher thread.
            // InstallDirectory is assigned only when the user confirms with OK.
            QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
            {
                FolderBrowserDialog browserDialog = new FolderBrowserDialog();
                // The MyComputer root lets the dialog tree reach every drive. SelectedPath then
                // preselects the current folder within that tree.
                browserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
                // The dialog starts at the expanded path, because the InstallDirectory getter
                // formats engine variables. Choosing OK stores a literal path back into the model.
                browserDialog.SelectedPath = InstallDirectory;
                browserDialog.Description = GetTextFromRes("StrMessageInstallDirDlg");
                // ShowDialog blocks until the dialog closes. The Invoke wrapper means the calling
                // thread waits too.
                DialogResult dlgRes = browserDialog.ShowDialog();
                if (dlgRes == System.Windows.Forms.DialogResult.OK)
                    InstallDirectory = browserDialog.SelectedPath;
            }));
        }
        private void DirLibraryChangeExecute()
        {
            // Same pattern as DirChangeExecute, for the library folder. A later language change
            // overwrites the chosen folder through SetLibraryPathToDefault.
            QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
            {
                FolderBrowserDialog browserDialog = new FolderBrowserDialog();
                browserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
                // After a language pick, this preselects the default folder of that language,
                // expanded by the engine through the LibraryDirectory getter.
                browserDialog.SelectedPath = LibraryDirectory;
                browserDialog.Description = GetTextFromRes("StrMessageInstallLibraryDlg");
                DialogResult dlgRes = browserDialog.ShowDialog();
                if (dlgRes == System.Windows.Forms.DialogResult.OK)
                    LibraryDirectory = browserDialog.SelectedPath;
            }));
        }
        private void InstallLibraryPageExecute()
        {
            //Musime overit, zda uz existuje v seznamu a pripadne vlozit pred nasldujici stranku
            if (Switcher.GetNextPageName(Switcher.ActualPageName) != Switcher.PageName.InstallLibraryPage)
            {
                // This changes ActualSequenceOfPages in place. That is safe only because the
                // sequence commands assign a copy of the template list, never the template itself.
                int actualIndex = Switcher.ActualSequenceOfPages.IndexOf(Switcher.ActualPageName);
                // Example: with sequence [P, Q, R] and current page Q, IndexOf gives 1, so the
                // library page goes in at index 2 and the list becomes [P, Q, Library, R]. Calling
                // again from Q finds the library page already next and only advances. If the
                // current page were missing, IndexOf returns -1 and the insert would land at the
                // front.
                Switcher.ActualSequenceOfPages.Insert(actualIndex + 1, Switcher.PageName.InstallLibraryPage);
            }
            // Runs in both branches. As long as the current page is in the list, the command
            // always lands on the library page.
            Switcher.ActualPageName = Switcher.GetNextPageName(Switcher.ActualPageName);
        }

        /// <summary>
        /// Refreshes every page title, message and button text from resources for the given action.
        /// It runs on each UserAction assignment, so the texts always match the last chosen action
        /// and the current install state.
        /// </summary>
        public void SetTextPropsByUserAction(LaunchAction UserAction)
        {
            // Inside this method, UserAction is the parameter, which hides the property of the
            // same name. The property setter passes its new value, so on that path both hold the
            // same action.
            TextTitleMain = GetTextFromRes("StrTitleMainWindow");
            TextTitle_InstallLicensePage = GetTextFromRes("StrTitleInstallLicensePage");
            TextTitle_InstallWelcomePage = GetTextFromRes("StrTitleInstallWelcomePage");
            TextMessage_InstallWelcomePage = GetTextFromRes("StrMessageInstallWelcomePage");
            TextTitle_InstallMaintenanceWelcomePage = GetTextFromRes("StrTitleInstallMaintenanceWelcomePage");
            TextMessage_InstallMaintenanceWelcomePage = GetTextFromRes("StrMessageInstallMaintenanceWelcomePage");
            TextTitle_InstallMaintenanceTypePage = GetTextFromRes("StrTitleInstallMaintenanceTypePage");
            
            TextTitle_InstallFeaturesPage = GetTextFromRes("StrTitleInstallFeaturesPage");
            TextMessage_InstallFeaturesPage = GetTextFromRes("StrMessageInstallFeaturesPage");
            TextTitle_InstallLanguagesPage = GetTextFromRes("StrTitleInstallLanguagesPage");
            TextMessage_InstallLanguagesPage = GetTextFromRes("StrMessageInstallLanguagesPage");
            TextTitle_InstallDirPage = GetTextFromRes("StrTitleInstallDirPage");
            TextMessage_InstallDirPage = GetTextFromRes("StrMessageInstallDirPage");
            TextTitle_InstallLibraryPage = GetTextFromRes("StrTitleInstallLibraryPage");
            TextMessage_InstallLibraryPage = GetTextFromRes("StrMessageInstallLibraryPage");

            // Every refresh recomputes the fatal error message. A state that changes after the
            // last UserAction assignment is not reflected until the next one.
            TextTitle_InstallFatalErrorPage = GetTextFromRes("StrTitleInstallFatalErrorPage");
            // A cancel overrides every install state. The fatal error page then always shows the
            // cancel message, never a detection message.
            if (QuabevanPlusBA.MainViewModel.Canceled == false)
            {
                // Example: not canceled with InstallState dsInst_DetectOlderVersion selects
                // StrMessage_dsOlderVersion. With Canceled true, the same state gives the cancel
                // message instead.
                switch (this.InstallationViewModel.InstallState)
                {
                    case InstallationViewModel.InstallationState.Failed_RunningIcad:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessageDetectedRunningIcadInstallFatalErrorPage");
                        break;
                    case InstallationViewModel.InstallationState.Failed_UnsupportedSystem:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessageUnsupportedSystemInstallFatalErrorPage");
                        break;
                    case InstallationViewModel.InstallationState.dsHotfix_Uninstall:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsHotfixUninstall");
                        break;
                    case InstallationViewModel.InstallationState.dsHotfix_NoDetectedBaseVersion:
                        // The same detection state reads differently for a hotfix bundle than for
                        // a base install bundle.
                        if (QuabevanPlusBA.Model.BundleIsHotfix)
                            TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsNoBaseVersionForHotfix");
                        else
                            TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsNoBaseVersion");
                        break;
                    // The present and current-version detections share the dsActual text for both
                    // hotfix and install bundles. The newer-version detections below share
                    // dsNewerVersion.
                    case InstallationViewModel.InstallationState.dsHotfix_DetectedPresent:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsActual");
                        break;
                    case InstallationViewModel.InstallationState.dsHotfix_DetectedActualBaseVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsActual");
                        break;
                    case InstallationViewModel.InstallationState.dsInst_DetectedPresent:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsActual");
                        break;
                    case InstallationViewModel.InstallationState.dsHotfix_DetectedNewerBaseVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsNewerVersion");
                        break;
                    case InstallationViewModel.InstallationState.dsHotfix_DetectedNewerHotfixVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsNewerVersion");
                        break;
                    case InstallationViewModel.InstallationState.dsInst_DetectActualHotfixVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsActual");
                        break;
                    case InstallationViewModel.InstallationState.dsInst_DetectNewerVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsNewerVersion");
                        break;
                    case InstallationViewModel.InstallationState.dsInst_DetectNewerHotfixVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsNewerVersion");
                        break;
                    case InstallationViewModel.InstallationState.dsInst_DetectOlderVersion:
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessage_dsOlderVersion");
                        break;
                    default:
                        // This is reached for every state without its own case, such as Applying
                        // or dsInst_ReadyToInstall.
                        TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessageInstallFatalErrorPage");
                        break;
                }
            }
            else
            {
                TextMessage_InstallFatalErrorPage = GetTextFromRes("StrMessageCancelInstallFatalErrorPage");
            }

            // LaunchAction values other than Install, Modify, Repair and Uninstall, such as
            // Unknown on the fatal error path, leave the action-dependent texts as they were.
            switch (UserAction)
            {
                case LaunchAction.Install:
                    // The start button text is set only in the four handled branches. For Unknown
                    // it keeps the text of the previous action, or null if no action was handled
                    // yet.
                    TextButton_StartAction = GetTextFromRes("StrBtnStartInstall");
                    // Hotfix is tested before service pack. If both flags are set, the hotfix
                    // texts win.
                    if (QuabevanPlusBA.Model.BundleIsHotfix)
                    {
                        TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleHotfixInstallVerifyReadyPage");
                        TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageHotfixInstallVerifyReadyPage");
                        TextTitle_InstallExitPage = GetTextFromRes("StrTitleHotfixInstallExitPage");
                        TextMessage_InstallExitPage = GetTextFromRes("StrMessageHotfixInstallExitPage");
                    }
                    else
                    {
                        if (QuabevanPlusBA.Model.BundleIsServicePack)
                        {
                            TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitlePatchInstallVerifyReadyPage");
                            TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessagePatchInstallVerifyReadyPage");
                            TextTitle_InstallExitPage = GetTextFromRes("StrTitleInstallExitPatchPage");
                            TextMessage_InstallExitPage = GetTextFromRes("StrMessageInstallExitPatchPage");
                        }
                        else
                        {
                            TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleInstallVerifyReadyPage");
                            TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageInstallVerifyReadyPage");
                            TextTitle_InstallExitPage = GetTextFromRes("StrTitleInstallExitPage");
                            TextMessage_InstallExitPage = GetTextFromRes("StrMessageInstallExitPage");
                        }
                    }
                    // The progress and thanks texts for Install do not vary with bundle kind, so
                    // they are set after the branching.
                    TextTitle_InstallProgressPage = GetTextFromRes("StrTitleInstallProgressPage");
                    TextMessage_InstallProgressPage = GetTextFromRes("StrMessageInstallProgressPage");
                    TextThanks_InstallExitPage = GetTextFromRes("StrThanksInstallExitPage");
                    break;
                // Modify ignores the hotfix and service pack flags and reuses the plain install
                // exit keys. Repair below follows the same shape with its own verify and progress
                // keys.
                case LaunchAction.Modify:
                    TextButton_StartAction = GetTextFromRes("StrBtnStartModify");
                    TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleModifyVerifyReadyPage");
                    TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageModifyVerifyReadyPage");
                    TextTitle_InstallProgressPage = GetTextFromRes("StrTitleModifyProgressPage");
                    TextMessage_InstallProgressPage = GetTextFromRes("StrMessageModifyProgressPage");
                    TextTitle_InstallExitPage = GetTextFromRes("StrTitleInstallExitPage");
                    TextMessage_InstallExitPage = GetTextFromRes("StrMessageInstallExitPage");
                    TextThanks_InstallExitPage = GetTextFromRes("StrThanksInstallExitPage");
                    break;
                case LaunchAction.Repair:
                    TextButton_StartAction = GetTextFromRes("StrBtnStartRepair");
                    TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleRepairVerifyReadyPage");
                    TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageRepairVerifyReadyPage");
                    TextTitle_InstallProgressPage = GetTextFromRes("StrTitleRepairProgressPage");
                    TextMessage_InstallProgressPage = GetTextFromRes("StrMessageRepairProgressPage");
                    TextTitle_InstallExitPage = GetTextFromRes("StrTitleInstallExitPage");
                    TextMessage_InstallExitPage = GetTextFromRes("StrMessageInstallExitPage");
                    TextThanks_InstallExitPage = GetTextFromRes("StrThanksInstallExitPage");
                    break;
                // Mirrors the Install branch: hotfix is checked first, then service pack, then the
                // plain texts.
                case LaunchAction.Uninstall:
                    TextButton_StartAction = GetTextFromRes("StrBtnStartUninstall");
                    if (QuabevanPlusBA.Model.BundleIsHotfix)
                    {
                        TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleHotfixUninstallVerifyReadyPage");
                        TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageHotfixUninstallVerifyReadyPage");
                        TextTitle_InstallExitPage = GetTextFromRes("StrTitleHotfixUninstallExitPage");
                        TextMessage_InstallExitPage = GetTextFromRes("StrMessageHotfixUninstallExitPage");
                    }
                    else
                    {
                        if (QuabevanPlusBA.Model.BundleIsServicePack)
                        {
                            TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleUninstallVerifyReadyPatchPage");
                            TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageUninstallVerifyReadyPatchPage");
                            TextTitle_InstallExitPage = GetTextFromRes("StrTitleUninstallExitPatchPage");
                            TextMessage_InstallExitPage = GetTextFromRes("StrMessageUninstallExitPatchPage");
                        }
                        else
                        {
                            TextTitle_InstallVerifyReadyPage = GetTextFromRes("StrTitleUninstallVerifyReadyPage");
                            TextMessage_InstallVerifyReadyPage = GetTextFromRes("StrMessageUninstallVerifyReadyPage");
                            TextTitle_InstallExitPage = GetTextFromRes("StrTitleUninstallExitPage");
                            TextMessage_InstallExitPage = GetTextFromRes("StrMessageUninstallExitPage");
                        }
                    }
                    // The uninstall progress and thanks keys are shared by all bundle kinds.
                    TextTitle_InstallProgressPage = GetTextFromRes("StrTitleUninstallProgressPage");
                    TextMessage_InstallProgressPage = GetTextFromRes("StrMessageUninstallProgressPage");
                    TextThanks_InstallExitPage = GetTextFromRes("StrThanksUninstallExitPage");
                    break;
                default:
                    break;
            }
            // The run-program button shows only after a full, non-removal install or modify or
            // repair. The licensing tool button shows for every action except removal.
            IsVisibleBtn_RunQuabevan = (UserAction != LaunchAction.Uninstall && !QuabevanPlusBA.Model.BundleIsServicePack && !QuabevanPlusBA.Model.BundleIsHotfix);
            // These flags run for every action, including Unknown. Example: Install of a service
            // pack bundle hides the run-program button and shows the licensing button, hides the
            // plain verify message and shows both hyperlinked variants. A plain Uninstall hides
            // both buttons.
            IsVisibleBtn_RunAuthorize = !(UserAction == LaunchAction.Uninstall);
            // Service pack bundles show the hyperlinked message variant on the verify page in
            // place of the plain one. The two are always opposite.
            IsVisibleTextMessageHyp_InstallVerifyReadyPage = QuabevanPlusBA.Model.BundleIsServicePack;
            IsVisibleTextMessage_InstallVerifyReadyPage = !(IsVisibleTextMessageHyp_InstallVerifyReadyPage);
            IsVisibleTextMessageHyp_InstallExitPage = QuabevanPlusBA.Model.BundleIsServicePack;
        }

        /// <summary>
        /// Reads file names through GetTextFromRes, so the resource dictionaries must already be
        /// reachable from Switcher.pageSwitcher. A missing key passes the key itself to
        /// Switcher.CombinePathAssembly.
        /// </summary>
        public void SetHyperlinksProps()
        {
            // Document links are resolved from resource file names relative to the setup assembly
            // location, so they follow the UI language resources.
            HyperlinkFile_InstallationGuide = Switcher.CombinePathAssembly(GetTextFromRes("FileName_InstallationGuide"));
            HyperlinkFile_SysRequirements = Switcher.CombinePathAssembly(GetTextFromRes("FileName_SystemRequirements"));
            HyperlinkFile_LicenceAgreement = Switcher.CombinePathAssembly(GetTextFromRes("FileName_LicenceAgreement"));
            HyperlinkFile_InstallationPatch = Switcher.CombinePathAssembly(GetTextFromRes("FileName_InstallationPatch"));
            // This is display text only. It goes through engine formatting but is not combined
            // with a path.
            StrHyperlinkFile_InstallationPatch = GetTextFromRes("StrHprlInstallationPatch");
            // The per-language links from here on are fixed literals, not resource lookups. They
            // do not follow the UI language, and all three groups are set whichever language is
            // checked.
            HyperlinkCK_A1_Cz = "https://www.product.example/video/cz";
            HyperlinkCK_A2_Cz = "http://www.product.example/cz/member/video/";
            HyperlinkCK_A3_Cz = "http://www.product.example/cz/member/events/";
            HyperlinkCK_B1_Cz = "http://www.product.example/cz/podpora.html";
            HyperlinkCK_B2_Cz = "http://helpdesk.product.example/";
            HyperlinkCK_B3_Cz = "http://www.community.example/";
            HyperlinkCK_B4_Cz = "http://www.product.example/cz/member/files/";
            HyperlinkCK_C1_Cz = "http://www.product.example/__files/upload/content/novinky-2018.pdf";
            HyperlinkCK_C2_Cz = "http://www.product.example/cz/member/files/";
            HyperlinkCK_A1_En = "https://www.product.example/video/en";
            HyperlinkCK_A2_En = "http://www.product.example/en/member/video/";
            HyperlinkCK_A3_En = "";
            HyperlinkCK_B1_En = "http://www.product.example/en/podpora.html";
            HyperlinkCK_B2_En = "http://helpdesk.product.example/en";
            HyperlinkCK_B3_En = "";
            HyperlinkCK_B4_En = "http://www.product.example/en/member/files/";
            HyperlinkCK_C1_En = "http://www.product.example/__files/upload/content/news-2018.pdf";
            HyperlinkCK_C2_En = "http://www.product.example/en/member/files/";
            HyperlinkCK_A1_Pl = "https://www.product.example/video/pl";
            HyperlinkCK_A2_Pl = "http://www.product.example/pl/member/video/";
            HyperlinkCK_A3_Pl = "";
            HyperlinkCK_B1_Pl = "http://www.product.example/pl/podpora.html";
            HyperlinkCK_B2_Pl = "http://helpdesk.product.example/en";
            HyperlinkCK_B3_Pl = "";
            HyperlinkCK_B4_Pl = "http://www.product.example/pl/member/files/";
            HyperlinkCK_C1_Pl = "http://www.product.example/__files/upload/content/nowosci-2018.pdf";
            HyperlinkCK_C2_Pl = "http://www.product.example/pl/member/files/";
        }

        /// <summary>
        /// Every localized text in this class goes through this method. FindResource starts at
        /// Switcher.pageSwitcher and follows WPF resource lookup up its element tree to the
        /// application resources.
        /// </summary>
        public string GetTextFromRes(string resourceKey)
        {
            try
            {
                // FindResource throws when the key is missing. The catch then returns the key
                // itself, so a missing resource shows up as its key in the UI instead of failing.
                string resString = Switcher.pageSwitcher.FindResource(resourceKey) as string;
                // Resource strings may contain engine variables, which the engine expands before
                // the text is shown.
                return QuabevanPlusBA.Model.Engine.FormatString(resString);
            }
            catch (Exception)
            {
                // This branch is also taken when FormatString throws, so any failure in the lookup
                // or the expansion yields the key.
                return resourceKey;
            }
        }

        /// <summary>
        /// Copies saved selections into the UI. Language setters ignore false, so copying only sets
        /// the language that is true. Setting it also resets the library folder to that language's
        /// default.
        /// </summary>
        public void FeatureCheckedStateToUi()
        {
            // Feature first, then language. Each language setter re-enables the feature checkbox
            // after the feature state is restored.
            this.IsCheckedState_CkRc = this.InstallationViewModel.IsCheckedState_CkRc;
            //Jazyk
            this.IsCheckedState_LangCz = this.InstallationViewModel.IsCheckedState_LangCz;
            // If no saved language flag is true, all four calls are ignored. The UI then keeps its
            // previous language and the library folder is not reset.
            this.IsCheckedState_LangEn = this.InstallationViewModel.IsCheckedState_LangEn;
            this.IsCheckedState_LangPl = this.InstallationViewModel.IsCheckedState_LangPl;
            this.IsCheckedState_LangSk = this.InstallationViewModel.IsCheckedState_LangSk;
        }
        /// <summary>
        /// The reverse copy, from the UI back into InstallationViewModel. It must run before the
        /// request states are saved, or the plan uses stale choices.
        /// </summary>
        public void FeatureCheckedStateFromUi()
        {
            // These are plain copies with no filtering, so false values are passed on too, unlike
            // the UI language setters, which drop false.
            this.InstallationViewModel.IsCheckedState_CkRc = this.IsCheckedState_CkRc;
            //Jazyk
            this.InstallationViewModel.IsCheckedState_LangCz = this.IsCheckedState_LangCz;
            this.InstallationViewModel.IsCheckedState_LangEn = this.IsCheckedState_LangEn;
            this.InstallationViewModel.IsCheckedState_LangPl = this.IsCheckedState_LangPl;
            this.InstallationViewModel.IsCheckedState_LangSk = this.IsCheckedState_LangSk;
       }
        /// <summary>
        /// Each language setter calls this. It enables the feature checkbox whichever language was
        /// chosen and never disables it.
        /// </summary>
        public void FeatureCheckedStateByLang()
        {
            IsEnabled_CkRc = true;
        }
        /// <summary>
        /// The IsCheckedState_CkRc setter calls this. Example: unchecking the feature disables the
        /// library button, and checking it again enables the button.
        /// </summary>
        public void OnFeatureCheckedState()
        {
            IsEnabled_BtnLibrary = IsCheckedState_CkRc;
        }
        /// <summary>
        /// Derives the default library folder from the checked language. Only one flag can be true,
        /// so the order of the checks does not matter. The library type is reset to the default
        /// type together with the path.
        /// </summary>
        public void SetLibraryPathToDefault()
        {
            string libLangDirName = "";
            // Example: with only LangCz checked, the folder name passed on is Cs, not Cz. The
            // other three languages keep En, Pl and Sk.
            if (IsCheckedState_LangCz) libLangDirName = "Cs";
            if (IsCheckedState_LangEn) libLangDirName = "En";
            if (IsCheckedState_LangPl) libLangDirName = "Pl";
            if (IsCheckedState_LangSk) libLangDirName = "Sk";
            // Writes the model directly, not through this class's properties. The LibraryDirectory
            // and LibraryType notifications are therefore not raised here.
            QuabevanPlusBA.Model.LibraryDirectory = this.InstallationViewModel.GetDefaultLibraryPathByLangDirName(libLangDirName);
            // The type is stored as the enum member's name string returned by ToString. The
            // LibraryType property hands that string back unchanged.
            QuabevanPlusBA.Model.LibraryType = Model.LibraryTypes.LibDefault.ToString();
        }

        #region Commands
        /// <summary>
        /// Each RelayCommand here is built with only an execute action and no can-execute
        /// predicate. RelayCommand therefore reports every one of them as always executable.
        /// </summary>
        public RelayCommand BackCommand
        {
            get
            {
                // Commands are created lazily, once, and the same instance is reused on every
                // binding read.
                if (backCommand == null)
                    backCommand = new RelayCommand(() => BackExecute());
                // The same instance is returned on every read. Bindings and code that compare
                // commands therefore see one object per command.
                return backCommand;
            }
        }

        public RelayCommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                    nextCommand = new RelayCommand(() => NextExecute());
                return nextCommand;
            }
        }

        /// <summary>
        /// All of its branching lives in StartCkSetupExecute, which reads InstallState when the
        /// command runs.
        /// </summary>
        public RelayCommand StartCkSetupCommand
        {
            get
            {
                if (startCkSetupCommand == null)
                    startCkSetupCommand = new RelayCommand(() => StartCkSetupExecute());
                return startCkSetupCommand;
            }
        }

        /// <summary>
        /// Whether this sets Waiting or asks before shutting down is decided by the Applying check
        /// in ExitExecute.
        /// </summary>
        public RelayCommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                    exitCommand = new RelayCommand(() => ExitExecute());
                return exitCommand;
            }
        }

        /// <summary>
        /// Minimizes the window held by QuabevanPlusBA.View directly. ViewWindowHandle is not
        /// involved.
        /// </summary>
        public RelayCommand MinimizeCommand
        {
            get
            {
                if (minimizeCommand == null)
                    minimizeCommand = new RelayCommand(() => QuabevanPlusBA.View.WindowState = System.Windows.WindowState.Minimized);
                return minimizeCommand;
            }
        }

        /// <summary>
        /// Shuts down without asking, through EndExecute.
        /// </summary>
        public RelayCommand EndCommand
        {
            get
            {
                if (endCommand == null)
                    endCommand = new RelayCommand(() => EndExecute());
                return endCommand;
            }
        }
        /// <summary>
        /// The lambda reads UserAction when it runs, not when the command is built, so Plan gets
        /// the action chosen last.
        /// </summary>
        public RelayCommand StartInstallCommand
        {
            get
            {
                if (startInstallCommand == null)
                    startInstallCommand = new RelayCommand(() =>
                       {
                            // The order matters: push the UI choices into the install model, turn
                            // them into package request states, then plan the chosen action.
                            FeatureCheckedStateFromUi();
                            this.InstallationViewModel.SaveCheckFeaturesToRequestState();
                            // Plan is given the current action, after the UI choices have been
                            // copied back and turned into request states.
                            QuabevanPlusBA.Plan(UserAction);
                       });
                return startInstallCommand;
            }
        }
        /// <summary>
        /// Modify, Repair and Remove share one order: first UserAction, whose setter refreshes
        /// every text, then the sequence swap and the step forward. The next page therefore already
        /// shows the texts for the chosen action.
        /// </summary>
        public RelayCommand InstallModifyCommand
        {
            get
            {
                if (installModifyCommand == null)
                    installModifyCommand = new RelayCommand(() =>
                    {
                        UserAction = LaunchAction.Modify;
                        // Each maintenance choice swaps in a fresh copy of its page sequence and
                        // then advances from the current page within that new list. The current
                        // page must appear in the new sequence for the next page to resolve.
                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceModify);
                        Switcher.ActualPageName = Switcher.GetNextPageName(Switcher.ActualPageName);
                    });
                return installModifyCommand;
            }
        }
        public RelayCommand InstallRepairCommand
        {
            get
            {
                if (installRepairCommand == null)
                    installRepairCommand = new RelayCommand(() =>
                    {
                        // Example: choosing Repair loads the repair button, verify and progress
                        // texts before the page changes.
                        UserAction = LaunchAction.Repair;
                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceRepair);
                        Switcher.ActualPageName = Switcher.GetNextPageName(Switcher.ActualPageName);
                    });
                return installRepairCommand;
            }
        }
        public RelayCommand InstallRemoveCommand
        {
            get
            {
                if (installRemoveCommand == null)
                    installRemoveCommand = new RelayCommand(() =>
                    {
                        // The UserAction refresh also hides both program-start buttons, because
                        // the action is Uninstall.
                        UserAction = LaunchAction.Uninstall;
                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceUninstall);
                        Switcher.ActualPageName = Switcher.GetNextPageName(Switcher.ActualPageName);
                    });
                return installRemoveCommand;
            }
        }
        public RelayCommand InstallAbSoftlockCommand
        {
            get
            {
                if (installAbSoftlockCommand == null)
                    installAbSoftlockCommand = new RelayCommand(() =>
                    {
                        // The package path is built from the folder of the executing assembly, a
                        // subfolder that Switcher.GetLangSubdir picks from the current UI
                        // language, and the package file name. CodeBase is a file URI, so
                        // Uri.LocalPath turns it into a local path before GetDirectoryName drops
                        // the file name.
                        try
                        {
                            //Jmeno podadresare v kterem jsou AbSoftLock body
                            string SubDir = Switcher.GetLangSubdir(Switcher.UserUiLanguage);
                            //Cesta k adresari Instalacky.exe a Setupu
                            string MyPath = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                            //Plny nazev msi a spusteni
                            string fullFileName = System.IO.Path.Combine(MyPath, SubDir, "LicenseServer.msi");
                            // Starting the package goes through the shell, which opens the .msi
                            // with its default handler. Any failure, such as a missing file, is
                            // swallowed and nothing is shown to the user.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullFileName));
                        }
                        catch { }
                    });
                return installAbSoftlockCommand;
            }
        }
        /// <summary>
        /// The program path is rebuilt from QuabevanPlusBA.Model on every click. A directory change
        /// made before this click is used.
        /// </summary>
        public RelayCommand RunQuabevanCommand
        {
            get
            {
                if (runQuabevanCommand == null)
                    runQuabevanCommand = new RelayCommand(() =>
                    {
                        try
                        {
                            // The program path is built from the engine-expanded install directory
                            // and the model's subfolder. A failure to start is silently ignored.
                            string exeFileName = System.IO.Path.Combine(QuabevanPlusBA.Model.Engine.FormatString(QuabevanPlusBA.Model.InstallDirectory), QuabevanPlusBA.Model.InstallRcSubFolder, "QuabevanRC.exe");
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exeFileName));
                        }
                        catch { }
                    });
                return runQuabevanCommand;
            }
        }
        /// <summary>
        /// The path comes from the engine's common files folder and does not depend on the chosen
        /// install directory.
        /// </summary>
        public RelayCommand RunAuthorizeCommand
        {
            get
            {
                if (runAuthorizeCommand == null)
                    runAuthorizeCommand = new RelayCommand(() =>
                    {
                        try
                        {
                            // The common files folder comes from the engine's built-in string
                            // variable. A missing variable or file throws and is silently ignored.
                            string CommonFilesDir = QuabevanPlusBA.Model.Engine.StringVariables["CommonFilesFolder"];
                            string exeFileName = System.IO.Path.Combine(CommonFilesDir, "Welvidex", "LicenseUtility.exe");
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exeFileName));
                        }
                        catch { }
                    });
                return runAuthorizeCommand;
            }
        }
        /// <summary>
        /// Opens the install folder dialog through DirChangeExecute on the bootstrapper dispatcher.
        /// </summary>
        public RelayCommand DirChangeCommand
        {
            get
            {
                if (dirChangeCommand == null)
                    dirChangeCommand = new RelayCommand(() => DirChangeExecute());
                return dirChangeCommand;
            }
        }
        /// <summary>
        /// Opens the library folder dialog through DirLibraryChangeExecute on the bootstrapper
        /// dispatcher.
        /// </summary>
        public RelayCommand DirLibraryChangeCommand
        {
            get
            {
                if (dirLibraryChangeCommand == null)
                    dirLibraryChangeCommand = new RelayCommand(() => DirLibraryChangeExecute());
                return dirLibraryChangeCommand;
            }
        }
        /// <summary>
        /// Moves to the library page through InstallLibraryPageExecute, inserting it into the
        /// active sequence first when it is not already next.
        /// </summary>
        public RelayCommand InstallLibraryPageCommand
        {
            get
            {
                if (installLibraryPageCommand == null)
                    installLibraryPageCommand = new RelayCommand(() => InstallLibraryPageExecute());
                return installLibraryPageCommand;
            }
        }
        #endregion
    }
}
