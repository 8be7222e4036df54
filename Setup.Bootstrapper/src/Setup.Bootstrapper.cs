/*
 * Registers QuabevanPlusBA as the custom bootstrapper application that the WiX Burn engine loads.
 * Run fills the shared static state in a fixed order: App, the dispatcher, Model, MainViewModel
 * and, for Passive or Full display, MainWindow. It then starts Detect and pumps the dispatcher
 * until the loop is shut down, and finally quits the engine with Model.Result. Model exposes Burn
 * string variables as properties. ProgressViewModel attaches to engine events in its constructor
 * and combines cache and execute percentages into one Progress value. On most callbacks it asks
 * the user, on the UI thread, whether to cancel, and returns Cancel or Ok to the engine.
 */
[assembly: Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication(typeof(Setup.Bootstrapper.QuabevanPlusBA))]
namespace Setup.Bootstrapper {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System.Windows.Threading;
    using System.IO;
    using System.Diagnostics;

    /// <summary>
    /// Static members here are the shared access point for Model, the view models and the window,
    /// so every other class reaches engine state through QuabevanPlusBA.Model rather than through a
    /// passed reference.
    /// </summary>
    public class QuabevanPlusBA : BootstrapperApplication {
        /// <summary>
        /// Null until Run assigns it; Log checks this so it can be called before start-up without
        /// failing.
        /// </summary>
        public static QuabevanPlusBA App { get; private set; }
        public static Model Model { get; private set; }
        public static MainViewModel MainViewModel { get; private set; }
        /// <summary>
        /// Created only for Passive or Full display, so it stays null in quiet and embedded runs;
        /// IsView tells callers whether a window exists.
        /// </summary>
        public static MainWindow View { get; private set; }
        public static bool IsView { get { return null != View; } }
        /// <summary>
        /// Captured from the thread that calls Run, which is the thread whose message loop
        /// Dispatcher.Run pumps; engine callbacks use it to reach the UI synchronously.
        /// </summary>
        public static Dispatcher BootstrapperDispatcher { get; private set; }

        /// <summary>
        /// Stores the action before calling the engine, so handlers that run during planning read
        /// the action actually being planned rather than a stale value.
        /// </summary>
        public static void Plan(LaunchAction action) {
            Model.PlannedAction = action;
            Model.Engine.Plan(Model.PlannedAction);
        }
        /// <summary>
        /// Silently drops the message while App is null, that is, before Run has started.
        /// </summary>
        public static void Log(LogLevel level, string message) {
            if (null != App)
                App.Engine.Log(level, message);
        }
        /// <summary>
        /// Chooses the layout destination before planning. A folder given on the command line is
        /// used as is. Otherwise the current directory is the default, and in Full display the user
        /// may pick another folder or cancel.
        /// </summary>
        public static void PlanLayout() {
            Log(LogLevel.Verbose, "PlanLayout...");
            try {
                // An empty or missing command-line folder counts as not given.
                if (string.IsNullOrEmpty(Model.Command.LayoutDirectory)) {

                    //UI QuabevanPlusBA layout: Layout change destination directory.
                    //- Call Plan only with a valid destination path
                    Model.LayoutDirectory = Directory.GetCurrentDirectory(); // Silent QuabevanPlusBA 
                    // In passive or silent mode with no folder on the command line, the layout is
                    // planned into the current directory.
                    if (Display.Full == Model.Command.Display) {
                        // Invoke is synchronous, so the calling thread waits until the folder
                        // dialog has been answered and Plan has been called or the window closed.
                        BootstrapperDispatcher.Invoke(new Action(() => {
                            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                            // Preselects the current-directory default stored just above, so
                            // pressing OK without browsing lays out there.
                            dialog.SelectedPath = Model.LayoutDirectory;
                            var res = dialog.ShowDialog();
                            if (System.Windows.Forms.DialogResult.OK == res) {
                                Model.LayoutDirectory = dialog.SelectedPath;
                                // Plan runs only after a folder has been confirmed, so the engine
                                // never plans a layout into an unchosen path.
                                Plan(Model.Command.Action);
                            } else {
                                // Cancelling the dialog closes the window instead of planning;
                                // View exists here because Full display always creates it in Run.
                                View.Close(); // Close QuabevanPlusBA
                            }
                        }));
                    } else {
                        // Passive and quiet runs keep the current-directory default without
                        // asking.
                        Plan(Model.Command.Action);
                    }
                } else {
                    // Plan with command-line destination
                    Model.LayoutDirectory = Model.Command.LayoutDirectory;
                    // The command-line folder is written into the engine variable first, then used
                    // for planning.
                    Plan(Model.Command.Action);
                }
            } catch (Exception e) {
                // Failures are only logged, and no plan is started, so the caller receives no
                // exception.
                Log(LogLevel.Error, "Exception - PlanLayout >> " + e.Message);
            }
        }

        /// <summary>
        /// Run is the bootstrapper entry point. App and BootstrapperDispatcher are set first
        /// because the static helpers (Log, PlanLayout, QuestionCancelInstall) depend on them.
        /// Model must exist before MainViewModel, whose progress view model subscribes through
        /// QuabevanPlusBA.Model.
        /// </summary>
        protected override void Run() {
            // Any exception raised in the steps below, including those from Detect or from the
            // message loop, ends up in the catch block that quits with a failure code.
            try {
                App = this;
                this.Engine.Log(LogLevel.Verbose, "Launching custom QuabevanPlusBA");
                // Must be captured before Model and the view models are built, because their
                // handlers marshal UI work through this dispatcher.
                BootstrapperDispatcher = Dispatcher.CurrentDispatcher;

                // Model must exist before MainViewModel, because ProgressViewModel reads
                // QuabevanPlusBA.Model in its constructor.
                Model = new Model(this);
                MainViewModel = new MainViewModel(this);

                // Help ends the run here: the text is shown, the engine quits with code 0, and
                // Detect and the message loop are never started.
                if (Model.Command.Action == LaunchAction.Help) {
                    // The splash screen is closed first so it does not cover the help box.
                    Model.Engine.CloseSplashScreen();
                    string msg = "";
                    // The text is built with tab characters so the options and their meanings line
                    // up in the message box.
                    msg += "Command-line argument\tLaunchAction value";
                    msg += "\n";
                    msg += "\n";
                    msg += "/layout\t\t\tLayout - create a local image of the bootstrapper";
                    msg += "\n";
                    msg += "/help, /?\t\t\tHelp";
                    msg += "\n";
                    msg += "/uninstall\t\t\tUninstall (or install if not installed)";
                    msg += "\n";
                    msg += "/install or no argument\tInstall";
                    msg += "\n";
                    msg += "/modify\t\t\tModify (or install if not installed)";
                    msg += "\n";
                    msg += "/repair\t\t\tRepair (or install if not installed)";
                    msg += "\n";
                    msg += "\n";

                    msg += "-passive\t\t\tProgress bar only install";
                    msg += "\n";
                    msg += "-q, -quiet, -s, -silent\t\tSilent install";
                    msg += "\n";
                    msg += "-l, -log\t\t\tLog to a specific file";
                    msg += "\n";
                    msg += "\n";

                    msg += "QUABEVAN+ properties:";
                    msg += "\n";
                    msg += "InstallFolder\t\tChange install folder";
                    msg += "\n";
                    msg += "InstallModules\t\tChange install modules (RC)";
                    msg += "\n";
                    msg += "InstallLanguage\t\tChange install language (Cz,En,Pl)";
                    msg += "\n";
                    msg += "LibraryFolder\t\tChange install library folder";
                    msg += "\n";
                    msg += "LibraryType\t\tChange install library type\n\t\t\t(LibLocal,LibShared,LibReference)";
                    msg += "\n";
                    msg += "\n";

                    msg += "Sample:";
                    msg += "\n";
                    msg += "SetupQuabevanPlus.exe -passive InstallFolder=\"C:\\Program Files\\VelteLio\\Quabevan+ 2017\"";
                    msg += "\n";
                    msg += "SetupQuabevanPlus.exe -passive InstallModules=\"RC\" InstallLanguage=\"En\" ";

                    // Blocks until the user closes the box, regardless of the display mode.
                    MessageBox.Show(msg);
                    // Exit code 0 reports success for a help request.
                    this.Engine.Quit(0); // Quit QuabevanPlusBA
                    return;
                }

                // Set before the window is created, so the window can be built in the detected
                // system language.
                Switcher.UserUiLanguage = Switcher.GetSystemLanguage();

                // Create UI QuabevanPlusBA after create Model and VM
                if (Display.Passive == Model.Command.Display ||
                    Display.Full == Model.Command.Display) {
                    // Quiet and embedded runs skip this block and run with no window at all.
                    this.Engine.Log(LogLevel.Verbose, "Creating a UI QuabevanPlusBA.");
                    // The window receives the already built view model, so its bindings see the
                    // state prepared above.
                    View = new MainWindow(MainViewModel);
                }

                // Close Quabevan+ Splash Screen
                if (Display.Full != Model.Command.Display || Model.Command.Action == LaunchAction.Layout)
                    Model.Engine.CloseSplashScreen();
                else
                    MainViewModel.InstallationViewModel.StartTimeSplashScreen();

                // detect
                this.Engine.Detect();

                // Calling Dispatcher.Run in 'Run' will cause the method to block, which effectively runs the Dispatcher main message pump.
                Dispatcher.Run();

                // Reached only after the dispatcher loop has been shut down.
                this.Engine.Log(LogLevel.Verbose, "Quit custom QuabevanPlusBA");
                // Model.Result starts at 0 and is whatever value was stored in it before the loop
                // ended.
                this.Engine.Quit(Model.Result); // Quit QuabevanPlusBA
            } catch (Exception e) {
                // On an exception the engine is still told to quit, with a failure code, so the
                // bundle process does not hang and its caller sees that the setup failed.
                this.Engine.Log(LogLevel.Error, "Exception - QuabevanPlusBA.Run >> " + e.Message);
                // The box appears even in quiet mode and blocks until dismissed, so the quit call
                // below waits for it.
                MessageBox.Show("QuabevanPlusBA.Run - Exception >> " + e.Message);
                // The error enum value is cast to int because Quit takes a numeric exit code.
                this.Engine.Quit((int)Setup.Bootstrapper.Error.InstallFailure); // Quit QuabevanPlusBA
            }
        }
    }

    /// <summary>
    /// The current state of the QuabevanPlusBA, to be 
    /// accessed by all views
    /// </summary>
    public class Model {

        #region Constructors
        /// <summary>
        /// Starts with no planned action and a zero result, so quitting before any plan reports
        /// code 0.
        /// </summary>
        public Model(BootstrapperApplication bootstrapper) {
            this.Bootstrapper = bootstrapper;
            this.PlannedAction = LaunchAction.Unknown;
            this.Result = 0;
        }
        #endregion

        #region Quabevan+ custom properties

        /// <summary>
        /// Command and Engine are read through this reference on every access, so they always
        /// reflect the live bootstrapper.
        /// </summary>
        public BootstrapperApplication Bootstrapper { get; private set; }
        public Command Command { get { return this.Bootstrapper.Command; } }
        public Engine Engine { get { return this.Bootstrapper.Engine; } }
        /// <summary>
        /// Exit code handed to Engine.Quit when Run finishes normally.
        /// </summary>
        public int Result {get; set;}
        /// <summary>
        /// Unknown until Plan assigns the action being planned.
        /// </summary>
        public LaunchAction PlannedAction { get; set; }

        /// <summary>
        /// Cache for the Version property, filled on first read.
        /// </summary>
        private Version version;
        /// <summary>
        /// Returns product version
        /// </summary>
        public Version Version {
            // Reads the file version of the executing assembly once and keeps it; later reads
            // return the cached object without touching the file.
            get {
                if (null == this.version) {
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                    // Version parsing throws if the FileVersion string is not a dotted numeric
                    // version.
                    this.version = new Version(info.FileVersion);
                }

                return this.version;
            }
        }

        /// <summary>
        /// Returns product version
        /// </summary>
        public string BundleVersion {
            // Unlike the other lookups, this returns an empty string rather than null when the
            // variable is missing; it also goes through the static QuabevanPlusBA.Model, so that
            // must already be set.
            get {
                if (QuabevanPlusBA.Model.Engine.StringVariables.Contains("WixBundleVersion"))
                    return QuabevanPlusBA.Model.Engine.StringVariables["WixBundleVersion"];
                else
                    return "";
            }
        }

        public Version BundleVersionObj {
            get {
                return QuabevanPlusBA.Model.BundleVersion == null ? new Version(0,0,0,0) : new Version(QuabevanPlusBA.Model.BundleVersion);
            }
        }

        /// <summary>
        /// Product Name
        /// </summary>
        public string ProductName {
            get {
                // Returns null when the bundle defines no name variable.
                if (!Engine.StringVariables.Contains("WixBundleName"))
                    return null;
                else
                    return Engine.StringVariables["WixBundleName"]; 
            }
        }

        /// <summary>
        /// Specifies the installation directory and is also persisted in a registry value.
        /// If the persisted registry value is not present or (in the legacy case) can not 
        /// be opened, then this variable will contain its default value.
        /// </summary>
        public string InstallDirectory {
            // Like the other engine-backed properties, the getter returns null when the variable
            // does not exist and the setter creates or overwrites it, so a value set here is what
            // the engine sees when the bundle resolves it.
            get {
                if (!Engine.StringVariables.Contains("CkInstallFolder"))
                    return null;
                else
                    return Engine.StringVariables["CkInstallFolder"];
            }
            set {
                Engine.StringVariables["CkInstallFolder"] = value;
            }
        }

        /// <summary>
        /// Same null-when-missing pattern as InstallDirectory, backed by its own engine variable.
        /// </summary>
        public string InstallRcSubFolder {
            get {
                if (!Engine.StringVariables.Contains("CkInstallRcSubFolder"))
                    return null;
                else
                    return Engine.StringVariables["CkInstallRcSubFolder"];
            }
            set {
                Engine.StringVariables["CkInstallRcSubFolder"] = value;
            }
        }

        /// <summary>
        /// Library folder variable; a missing variable reads as null, and a write creates it.
        /// </summary>
        public string LibraryDirectory {
            get {
                if (!Engine.StringVariables.Contains("CkLibraryFolder"))
                    return null;
                else
                    return Engine.StringVariables["CkLibraryFolder"];
            }
            set {
                Engine.StringVariables["CkLibraryFolder"] = value;
            }
        }

        /// <summary>
        /// Static and read from no engine variable, so it can be used before Model exists.
        /// </summary>
        public static string LibraryDefaultDirectory {
            get {
                var path = @"";
                return path;

            }
        }

        /// <summary>
        /// The names match the LibraryType values listed in the help text, but LibraryType below
        /// stores a plain string, so nothing forces it to one of these names.
        /// </summary>
        public enum LibraryTypes { LibDefault, LibLocal, LibShared, LibReference };
        /// <summary>
        /// Holds the library type as free text in an engine variable; the getter returns null when
        /// the variable is missing.
        /// </summary>
        public string LibraryType {
            get {
                if (!Engine.StringVariables.Contains("CkLibraryType"))
                    return null;
                else
                    return Engine.StringVariables["CkLibraryType"];
            }
            set {
                Engine.StringVariables["CkLibraryType"] = value;
            }
        }

        /// <summary>
        /// DefaultValueAttribute only describes a default for designers and serializers; it does
        /// not set the property, so CkLanguage stays null until assigned, and it is not stored in
        /// an engine variable.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(@"")]
        public string CkLanguage {get; set;}
            

        /// <summary>
        /// Backup sub folder name 
        /// </summary>
        public string CkBackupSubFolderName {
            // Null when the bundle has not defined the backup folder name variable.
            get {
                if (!Engine.StringVariables.Contains("CkBackupFolderName"))
                    return null;
                else
                    return Engine.StringVariables["CkBackupFolderName"];
            }
            set {
                Engine.StringVariables["CkBackupFolderName"] = value;
            }
        }

        /// <summary>
        /// Folder for storing a copy of the previous version of program_data
        /// When CkProgramDataFolderBackup empty then CkProgramDataFolderBackup = CkProgramDataFolder\CkBackupSubFolderName 
        /// </summary>
        public string CkProgramDataFolderBackup {
            // Returns the stored value only; nothing in this getter derives a path when the
            // variable is empty.
            get {
                if (!Engine.StringVariables.Contains("CkProgramDataFolderBackup"))
                    return null;
                else
                    return Engine.StringVariables["CkProgramDataFolderBackup"];
            }
            set {
                Engine.StringVariables["CkProgramDataFolderBackup"] = value;
            }
        }

        /// <summary>
        /// Same null-when-missing pattern; writes create or overwrite the engine variable.
        /// </summary>
        public string CkSoftlockModules {
            get {
                if (!Engine.StringVariables.Contains("CkSoftlockModules"))
                    return null;
                else
                    return Engine.StringVariables["CkSoftlockModules"];
            }
            set {
                Engine.StringVariables["CkSoftlockModules"] = value;
            }
        }

        /// <summary>
        /// Program data folder - where licence key is stored
        /// </summary>
        public string CkProgramDataFolder {
            // Read-only here; the value comes only from the bundle.
            get {
                if (!Engine.StringVariables.Contains("CkProgramDataFolder"))
                    return null;
                else
                    return Engine.StringVariables["CkProgramDataFolder"];
            }
        }

        /// <summary>
        /// Specifies the layout folder for the -layout command-line option.
        /// This is persisted in a registry value, so a user only has to specify 
        /// the destination once and then can repair or modify their bundle and 
        /// reuse the correct destination without specifying it on the command line.
        /// </summary>
        public string LayoutDirectory {
            // Written by PlanLayout before every layout plan, so after planning it holds the
            // folder that was actually used.
            get {
                if (!Engine.StringVariables.Contains("WixBundleLayoutDirectory"))
                    return null;
                else
                    return Engine.StringVariables["WixBundleLayoutDirectory"];
            }
            set {
                Engine.StringVariables["WixBundleLayoutDirectory"] = value;
            }
        }

        /// <summary>
        /// Read-only; the two flags below test this value.
        /// </summary>
        public string BundleTag {
            get {
                if (!Engine.StringVariables.Contains("WixBundleTag"))
                    return null;
                else
                    return Engine.StringVariables["WixBundleTag"];
            }
        }

        public bool IsSupportedSystem {
            get {
                var platform = new Version(6, 0); // minimal supported platform: Windows Vista, Windows Server 2008
                var ver = Engine.StringVariables.Contains("VersionNT64") ? QuabevanPlusBA.Model.Engine.StringVariables["VersionNT64"] : "0.0.0.0";
                var userPlatform = new Version(ver);
                return userPlatform >= platform;
            }
        }

        /// <summary>
        /// Case-sensitive substring tests on the tag, for example a tag "Build ServicePack 2" sets
        /// this flag; a missing tag gives false for both flags.
        /// </summary>
        public bool BundleIsServicePack {get {return BundleTag != null ? BundleTag.Contains("ServicePack") : false;} }
        public bool BundleIsHotfix { get { return BundleTag != null ? BundleTag.Contains("Hotfix") : false; } }

        /// <summary>
        /// Previous installed version as the bundle reports it, or null when not set.
        /// </summary>
        public string CkVersionPreviousVer {
            get {
                if (!Engine.StringVariables.Contains("CkVersionPreviousVer"))
                    return null;
                else
                    return Engine.StringVariables["CkVersionPreviousVer"];
            }
        }

        /// <summary>
        /// Null when the variable is missing; otherwise the string is parsed, and a value that is
        /// not a dotted version makes Version throw.
        /// </summary>
        public Version CkVersionPreviousVerObj {get { return QuabevanPlusBA.Model.CkVersionPreviousVer == null ? null : new Version(QuabevanPlusBA.Model.CkVersionPreviousVer);}}

        /// <summary>
        /// The four language-pack version getters below follow the same pattern, each reading its
        /// own engine variable and returning null when it is missing.
        /// </summary>
        public string CkLangPackCzVersionPreviousVer {
            get {
                if (!Engine.StringVariables.Contains("CkLangPackCzVersionPreviousVer"))
                    return null;
                else
                    return Engine.StringVariables["CkLangPackCzVersionPreviousVer"];
            }
        }

        public string CkLangPackEnVersionPreviousVer {
            get {
                if (!Engine.StringVariables.Contains("CkLangPackEnVersionPreviousVer"))
                    return null;
                else
                    return Engine.StringVariables["CkLangPackEnVersionPreviousVer"];
            }
        }

        public string CkLangPackPlVersionPreviousVer {
            get {
                if (!Engine.StringVariables.Contains("CkLangPackPlVersionPreviousVer"))
                    return null;
                else
                    return Engine.StringVariables["CkLangPackPlVersionPreviousVer"];
            }
        }

        public string CkLangPackSkVersionPreviousVer {
            get {
                if (!Engine.StringVariables.Contains("CkLangPackSkVersionPreviousVer"))
                    return null;
                else
                    return Engine.StringVariables["CkLangPackSkVersionPreviousVer"];
            }
        }

        /// <summary>
        /// Source for CkProductInstallDirectoryBase, which prefers this value over the Rc folder.
        /// </summary>
        public string CkProductCkInstallFolder {
            get {
                if (!Engine.StringVariables.Contains("CkProductCkInstallFolder"))
                    return null;
                else
                    return Engine.StringVariables["CkProductCkInstallFolder"];
            }
        }

        public string CkProductRcInstallFolder {
            get {
                if (!Engine.StringVariables.Contains("CkProductRcInstallFolder"))
                    return null;
                else
                    return Engine.StringVariables["CkProductRcInstallFolder"];
            }
        }

        /// <summary>
        /// Takes the first non-empty of the Ck and Rc product folders and strips its last two path
        /// levels; for example "D:\Apps\Product\Ck" gives "D:\Apps\Product" and then "D:\Apps".
        /// </summary>
        public string CkProductInstallDirectoryBase {
            get {
                var installFolder = "";
                if (!string.IsNullOrEmpty(CkProductCkInstallFolder))
                    installFolder = CkProductCkInstallFolder;
                else if (!string.IsNullOrEmpty(CkProductRcInstallFolder))
                    installFolder = CkProductRcInstallFolder;
                // When neither folder is set, the empty string is returned without calling Path,
                // so no path parsing happens on empty input.
                if (string.IsNullOrEmpty(installFolder))
                    return installFolder;
                else
                    return System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(installFolder));
            }
        }

        #endregion

    }

    // Bootstrapper operations view model
    public class ProgressViewModel : GalaSoft.MvvmLight.ViewModelBase {
        /// <summary>
        /// The main view model supplies the Waiting and Canceled flags that every cancel check
        /// reads and writes.
        /// </summary>
        private MainViewModel rootViewModel;
        /// <summary>
        /// Maps each package that has an execute action to its position in the plan, counted from
        /// 0.
        /// </summary>
        private Dictionary<string, int> executingPackageOrderIndex;
        /// <summary>
        /// Phase count from ApplyPhaseCount, used as the divisor for the combined percentage; it
        /// must be set before any progress event arrives.
        /// </summary>
        private int progressPhases;
        private int progress;
        /// <summary>
        /// Cache and execute percentages are kept separately, each 0 to 100, and summed before
        /// dividing by the phase count.
        /// </summary>
        private int cacheProgress;
        private int executeProgress;
        private string message;

        /// <summary>
        /// The constructor reads QuabevanPlusBA.Model, so it fails if called before Run has created
        /// the Model.
        /// </summary>
        public ProgressViewModel(MainViewModel rootViewModel) {
            this.rootViewModel = rootViewModel;
            this.executingPackageOrderIndex = new Dictionary<string, int>();

            // All handlers are attached in the constructor, so this view model must be created
            // after QuabevanPlusBA.Model exists and before Detect or Plan run, or early events are
            // missed.
            QuabevanPlusBA.Model.Bootstrapper.ExecuteMsiMessage += new EventHandler<ExecuteMsiMessageEventArgs>(ExecuteMsiMessage);
            QuabevanPlusBA.Model.Bootstrapper.ExecuteProgress += new EventHandler<ExecuteProgressEventArgs>(ApplyExecuteProgress);

            QuabevanPlusBA.Model.Bootstrapper.PlanBegin += new EventHandler<PlanBeginEventArgs>(this.PlanBegin);
            QuabevanPlusBA.Model.Bootstrapper.PlanPackageComplete += new EventHandler<PlanPackageCompleteEventArgs>(this.PlanPackageComplete);


            QuabevanPlusBA.Model.Bootstrapper.ApplyPhaseCount += new EventHandler<ApplyPhaseCountArgs>(this.ApplyPhaseCount);
            QuabevanPlusBA.Model.Bootstrapper.Progress += new EventHandler<ProgressEventArgs>(this.ApplyProgress);

            QuabevanPlusBA.Model.Bootstrapper.CacheAcquireProgress += new EventHandler<CacheAcquireProgressEventArgs>(this.CacheAcquireProgress);
            QuabevanPlusBA.Model.Bootstrapper.CacheComplete += new EventHandler<CacheCompleteEventArgs>(this.CacheComplete);

            QuabevanPlusBA.Model.Bootstrapper.ExecutePackageBegin += new EventHandler<ExecutePackageBeginEventArgs>(this.ExecutePackageBegin);
        }

        /// <summary>
        /// True only while the installation view model reports the Applying state.
        /// </summary>
        public bool ProgressEnabled { get { return this.rootViewModel.InstallationViewModel.InstallState == InstallationViewModel.InstallationState.Applying; } }

        public int Progress {
            get { return this.progress; }

            // PropertyChanged is raised only on a real change, so repeated identical percentages
            // do not refresh bindings.
            set {
                if (this.progress != value) {
                    this.progress = value;
                    this.RaisePropertyChanged(() => this.Progress);
                }
            }
        }

        public string Message {
            get { return this.message; }

            // Same change-only notification as Progress; ExecutePackageBegin sets this to the
            // current package label.
            set {
                if (this.message != value) {
                    this.message = value;
                    this.RaisePropertyChanged(() => this.Message);
                }
            }
        }

        /// <summary>
        /// Clearing before each planning pass matters because Dictionary.Add throws on a duplicate
        /// key, so a second Plan would otherwise fail on the first package that repeats.
        /// </summary>
        private void PlanBegin(object sender, PlanBeginEventArgs e) {
            lock (this) {
                this.executingPackageOrderIndex.Clear();
            }
        }

        private void PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e) {
            // Packages planned with no execute action are left out, so indexes count only packages
            // that will actually run.
            if (ActionState.None != e.Execute) {
                lock (this) {
                    // The current count becomes the index, so packages get 0, 1, 2 in the order
                    // the engine reports them.
                    this.executingPackageOrderIndex.Add(e.PackageId, this.executingPackageOrderIndex.Count);
                }
            }
        }

        #region Messages

        // Occurs when a Windows Installer sends an authored error message,
        // Info (reason), Error (reason).
        private void ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e) {
            // The lock serializes the engine callbacks that share the cancel flags and progress
            // fields.
            lock (this) {
                // Waiting signals that the user asked to stop; the question is then raised inside
                // the callback, so the engine pauses until it is answered.
                if (this.rootViewModel.Waiting)
                    QuestionCancelInstall();
                // Returning Cancel tells the engine to stop applying; Ok lets it continue.
                e.Result = this.rootViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        #endregion

        #region Execute Package

        /// <summary>
        /// Updates the shown package label, then applies the same cancel check as the other
        /// callbacks before the package starts.
        /// </summary>
        private void ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e) {
            lock (this) {
                // obtain the display name from the executing pakage identifier
                this.Message = GetPackageDispName(e.PackageId);

                // Checked after the label is set, so the label already names the package that
                // would be skipped.
                if (this.rootViewModel.Waiting)
                    QuestionCancelInstall();
                e.Result = this.rootViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        #endregion

        #region Cache Acquisition

        /// <summary>
        /// Stores the phase count without taking the lock; the later progress handlers divide by
        /// this value.
        /// </summary>
        private void ApplyPhaseCount(object sender, ApplyPhaseCountArgs e) { this.progressPhases = e.PhaseCount; }

        /// <summary>
        /// Changes no percentage; it only gives the engine a point at which a pending cancel
        /// request can take effect.
        /// </summary>
        private void ApplyProgress(object sender, ProgressEventArgs e) {
            lock (this) {
                if (this.rootViewModel.Waiting)
                    QuestionCancelInstall();
                e.Result = this.rootViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        private void CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e) {
            lock (this) {
                // OverallPercentage replaces the previous cache value rather than adding to it.
                this.cacheProgress = e.OverallPercentage;
                // Integer division; for example with 2 phases, cache 100 and execute 50, Progress
                // is (100 + 50) / 2 = 75.
                this.Progress = (this.cacheProgress + this.executeProgress) / this.progressPhases;
                if (this.rootViewModel.Waiting)
                    QuestionCancelInstall();
                e.Result = this.rootViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// Cache is forced to 100 so the cache share counts as complete even if the last acquire
        /// event reported less.
        /// </summary>
        private void CacheComplete(object sender, CacheCompleteEventArgs e) {
            lock (this) {
                // No cancel check is made here, and no result is set.
                this.cacheProgress = 100;
                this.Progress = (this.cacheProgress + this.executeProgress) / this.progressPhases;
            }
        }

        #endregion

        #region Execute Binaries

        /// <summary>
        /// Same combined formula as the cache handlers; in a one-phase run only the execute value
        /// moves the bar.
        /// </summary>
        private void ApplyExecuteProgress(object sender, ExecuteProgressEventArgs e) {
            lock (this) {
                this.executeProgress = e.OverallPercentage;
                this.Progress = (cacheProgress + executeProgress) / progressPhases;

                // Embedded mode: report progress to the embedding process
                if (QuabevanPlusBA.Model.Command.Display == Display.Embedded)
                {
                    // Sends the event's ProgressPercentage together with the combined overall
                    // value just computed.
                    QuabevanPlusBA.Model.Engine.SendEmbeddedProgress(e.ProgressPercentage, this.Progress);
                }

                // The cancel check runs after progress has been reported, so the parent sees the
                // latest value before any stop.
                if (this.rootViewModel.Waiting)
                    QuestionCancelInstall();
                e.Result = this.rootViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        #endregion
        
        /// <summary>
        /// Invoke is synchronous, so the engine callback thread waits here until the user has
        /// answered.
        /// </summary>
        private void QuestionCancelInstall() {
            QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() => {
                // Waiting is reset before the box is shown, so one stop request asks the question
                // only once.
                rootViewModel.Waiting = false;
                // Yes sets Canceled to true; No sets it back to false, so the following callbacks
                // return Ok and the run continues.
                rootViewModel.Canceled = MessageBoxResult.Yes == MessageBox.Show(QuabevanPlusBA.View, rootViewModel.GetTextFromRes("StrQuestionCancelInstallation"), QuabevanPlusBA.MainViewModel.TextTitleMain, MessageBoxButton.YesNo, MessageBoxImage.Question);
            }));
        }

        /// <summary>
        /// Maps a package id to the label shown during execution; ids not listed are returned
        /// unchanged, so a new package shows its raw id instead of failing.
        /// </summary>
        private string GetPackageDispName(string packageId) {
            var packageDispName = "";

                switch(packageId)
                {
                    case "AdvanceCAD_Cz_package":
                        packageDispName = "CAD basic cz";
                        break;
                    case "AdvanceCAD_En_package":
                        packageDispName = "CAD basic en";
                        break;
                    case "AdvanceCAD_Pl_package":
                        packageDispName = "CAD basic pl";
                        break;
                    case "AdvanceCAD_Patch_package":
                        packageDispName = "CAD basic Patch";
                        break;
                    // The four language variants of the base package share one label.
                    case "QuabevanPlusRcBaseCz_package":
                    case "QuabevanPlusRcBaseEn_package":
                    case "QuabevanPlusRcBasePl_package":
                    case "QuabevanPlusRcBaseSk_package":
                        packageDispName = "QuabevanPlusBaseRc";
                        break;
                    case "QuabevanPlusRcLangCz_package":
                        packageDispName = "QuabevanPlusRcCz";
                        break;
                    case "QuabevanPlusRcLangEn_package":
                        packageDispName = "QuabevanPlusRcEn";
                        break;
                    case "QuabevanPlusRcLangPl_package":
                        packageDispName = "QuabevanPlusRcPl";
                        break;
                    case "QuabevanPlusRcLangSk_package":
                        packageDispName = "QuabevanPlusRcSk";
                        break;
                    case "QuabevanPlusRcBaseCzPatch_package":
                        packageDispName = "QuabevanPlusRcBaseCz Patch";
                        break;
                    case "QuabevanPlusRcBaseEnPatch_package":
                        packageDispName = "QuabevanPlusRcBaseEn Patch";
                        break;
                    case "QuabevanPlusRcBasePlPatch_package":
                        packageDispName = "QuabevanPlusRcBasePl Patch";
                        break;
                    case "QuabevanPlusRcBaseSkPatch_package":
                        packageDispName = "QuabevanPlusRcBaseSk Patch";
                        break;
                    case "QuabevanPlusRcCzPatch_package":
                        packageDispName = "QuabevanPlusRcCz Patch";
                        break;
                    case "QuabevanPlusRcEnPatch_package":
                        packageDispName = "QuabevanPlusRcEn Patch";
                        break;
                    case "QuabevanPlusRcPlPatch_package":
                        packageDispName = "QuabevanPlusRcPl Patch";
                        break;
                    case "QuabevanPlusRcSkPatch_package":
                        packageDispName = "QuabevanPlusRcSk Patch";
                        break;
                    case "QuabevanPlusRcBaseCzHotfix_package":
                        packageDispName = "QuabevanPlusRcBaseCz Hotfix";
                        break;
                    case "QuabevanPlusRcBaseEnHotfix_package":
                        packageDispName = "QuabevanPlusRcBaseEn Hotfix";
                        break;
                    case "QuabevanPlusRcBasePlHotfix_package":
                        packageDispName = "QuabevanPlusRcBasePl Hotfix";
                        break;
                    case "QuabevanPlusRcBaseSkHotfix_package":
                        packageDispName = "QuabevanPlusRcBaseSk Hotfix";
                        break;
                    case "QuabevanPlusRcCzHotfix_package":
                        packageDispName = "QuabevanPlusRcCz Hotfix";
                        break;
                    case "QuabevanPlusRcEnHotfix_package":
                        packageDispName = "QuabevanPlusRcEn Hotfix";
                        break;
                    case "QuabevanPlusRcPlHotfix_package":
                        packageDispName = "QuabevanPlusRcPl Hotfix";
                        break;
                    case "QuabevanPlusRcSkHotfix_package":
                        packageDispName = "QuabevanPlusRcSk Hotfix";
                        break;
                    case "AbProtect_package":
                        packageDispName = "AbProtect";
                        break;
                    // The regular and update ids of this package share one label.
                    case "QuabevanPlusGTC_package":
                    case "QuabevanPlusGTC_update_package":
                        packageDispName = "QuabevanPlus GTC";
                        break;
                    case "AbSoftlockCz_package":
                        packageDispName = "AbSoftlock cz";
                        break;
                    case "AbSoftlockEn_package":
                        packageDispName = "AbSoftlock en";
                        break;
                    case "AbSoftlockPl_package":
                        packageDispName = "AbSoftlock pl";
                        break;
                    case "VCredist_x86_2008SP1":
                        packageDispName = "Microsoft Visual C++ Redistributable 2008 x86";
                        break;
                    case "VCredist_x64_2008SP1":
                        packageDispName = "Microsoft Visual C++ Redistributable 2008 x64";
                        break;
                    case "VCredist_x86_2010SP1":
                        packageDispName = "Microsoft Visual C++ Redistributable 2010 x86";
                        break;
                    case "VCredist_x64_2010SP1":
                        packageDispName = "Microsoft Visual C++ Redistributable 2010 x64";
                        break;
                    case "VCredist_x86_2012":
                        packageDispName = "Microsoft Visual C++ Redistributable 2012 x86";
                        break;
                    case "VCredist_x64_2012":
                        packageDispName = "Microsoft Visual C++ Redistributable 2012 x64";
                        break;
                    // Only this id is turned into a .NET Framework label; the next case matches an
                    // id written as a display name.
                    case "Netfx35":
                        packageDispName = "Microsoft .NET Framework 3.5";
                        break;
                    case "Microsoft .NET Framework 4":
                        packageDispName = "";
                        break;
                    case "AccessDatabaseEngine_X64":
                        packageDispName = "Microsoft Access Database Engine 2010";
                        break;
                    case "Office 2010 kb2516475 x64":
                        packageDispName = "";
                        break;
                    case "GraitecBIMConnectx64":
                        packageDispName = "GraitecBIMConnectx64";
                        break;
                    // The fallback returns the id unchanged, for example "Foo_package" shows as
                    // "Foo_package".
                    default:
                        packageDispName = packageId;
                        break;
                }
            return packageDispName;
        }
    }
}
