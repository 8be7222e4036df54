/*
 * Drives a WiX Burn bootstrapper application through its detect, plan and apply phases and turns
 * the engine's results into UI state and engine requests. Detect handlers record related bundles
 * in a RelatedBundleManager and package and MSI feature states in BundlePackageList.
 * OnDetectComplete then fills the checkbox flags from defaults, the command line and installed
 * packages, derives InstallState, and either shows the main view or starts planning when
 * unattended. Plan handlers read the flags and the edited requested states back out of
 * BundlePackageList, and OnPlanComplete starts Apply. Apply and error handlers store the result,
 * choose the next page sequence and shut the dispatcher down when no full UI is shown.
 */
namespace Setup.Bootstrapper
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Diagnostics;
    using System.Windows.Threading;
    using System.IO;
    using System.Threading;

    using Setup.Bootstrapper.InstallData;

    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    using GalaSoft.MvvmLight;

    /// <summary>
    /// Engine events are hooked in the constructor, and handlers do UI work only through
    /// BootstrapperDispatcher.Invoke or View.Dispatcher.Invoke. The instance also serves as the
    /// lock object for OnError and ShowDelayedMainView.
    /// </summary>
    public class InstallationViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent view model that carries UserAction, Canceled, ViewWindowHandle and the start
        /// button state, all read or written by the handlers below.
        /// </summary>
        private MainViewModel rootViewModel;

        /// <summary>
        /// States are set in a fixed order: Initializing in the constructor, DetectedPresent or
        /// DetectedAbsent in OnDetectBegin, a Failed_* or ds* value from
        /// SetInstallStateFromDetectBundles, then Applying, Applied or Failed around Apply.
        /// ShowDelayedMainView and OnDetectComplete branch on the ds* values to pick page sequences
        /// or unattended planning.
        /// </summary>
        public enum InstallationState
        {
            Initializing,
            DetectedAbsent,
            DetectedPresent,
            Applying,
            Applied,
            Failed,
            Failed_RunningIcad,
            Failed_UnsupportedSystem,

            dsHotfix_ReadyToInstall,
            dsHotfix_Uninstall,
            dsHotfix_DetectedPresent,
            dsHotfix_NoDetectedBaseVersion,
            dsHotfix_DetectedActualBaseVersion,
            dsHotfix_DetectedNewerBaseVersion,
            dsHotfix_DetectedNewerHotfixVersion,

            dsInst_ReadyToInstall,
            dsInst_DetectedPresent,
            dsInst_DetectOlderVersion,
            dsInst_DetectNewerVersion,
            dsInst_DetectNewerHotfixVersion,
            dsInst_DetectActualHotfixVersion,

        }

        /// <summary>
        /// Current phase or detection verdict; OnApplyComplete compares it with PreApplyState to
        /// tell a user cancel from a real finish.
        /// </summary>
        public InstallationState InstallState { get; set; }

        /// <summary>
        /// Copy of InstallState taken just before Apply starts, so OnError can restore it when the
        /// user cancels.
        /// </summary>
        public InstallationState PreApplyState { get; set; }

        /// <summary>
        /// Message of the last non-cancel error reported by the engine, kept for display elsewhere.
        /// </summary>
        public string ErrorMessage { get; set; }

        [DefaultValue(null)]
        public RelatedBundleManager RelatedBundleManager { get; set; }

        /// <summary>
        /// Handshake between the splash timer and detect completion. It starts true, so without a
        /// splash timer the first ShowDelayedMainView call shows the view. StartTimeSplashScreen
        /// sets it false, so whichever of the timer or detect arrives first only flips it back to
        /// true, and the second caller shows the view.
        /// </summary>
        private bool isDetectCompleteOrDelayed = true;

        /// <summary>
        /// All subscriptions are made once, here, and are never removed, so the engine calls this
        /// instance for every detect, plan and apply it runs.
        /// </summary>
        public InstallationViewModel(MainViewModel rootViewModel)
        {
            this.rootViewModel = rootViewModel;
            // Holds until OnDetectBegin replaces it with the detected present or absent state.
            this.InstallState = InstallationState.Initializing;

            QuabevanPlusBA.Model.Bootstrapper.DetectBegin += OnDetectBegin;
            QuabevanPlusBA.Model.Bootstrapper.DetectRelatedBundle += OnDetectedRelatedBundle;
            QuabevanPlusBA.Model.Bootstrapper.DetectUpdate += OnDetectUpdate;
            QuabevanPlusBA.Model.Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            QuabevanPlusBA.Model.Bootstrapper.DetectMsiFeature += OnDetectMsiFeature;
            QuabevanPlusBA.Model.Bootstrapper.DetectComplete += OnDetectComplete;

            QuabevanPlusBA.Model.Bootstrapper.PlanPackageBegin += OnPlanPackageBegin;
            QuabevanPlusBA.Model.Bootstrapper.PlanRelatedBundle += OnPlanRelatedBundle;
            QuabevanPlusBA.Model.Bootstrapper.PlanMsiFeature += OnPlanMsiFeature;
            QuabevanPlusBA.Model.Bootstrapper.PlanComplete += OnPlanComplete;

            QuabevanPlusBA.Model.Bootstrapper.ApplyBegin += OnApplyBegin;
            QuabevanPlusBA.Model.Bootstrapper.ApplyComplete += OnApplyComplete;
            QuabevanPlusBA.Model.Bootstrapper.CacheAcquireBegin += OnCacheAcquireBegin;
            QuabevanPlusBA.Model.Bootstrapper.CacheAcquireComplete += OnCacheAcquireComplete;
            QuabevanPlusBA.Model.Bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
            QuabevanPlusBA.Model.Bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
            QuabevanPlusBA.Model.Bootstrapper.Error += OnError;
            QuabevanPlusBA.Model.Bootstrapper.ResolveSource += OnResolveSource;
        }

        /// <summary>
        /// Filled during detect and read during plan; the Set* methods below only edit entries that
        /// detection already added.
        /// </summary>
        BundlePackageList bundlePackageList = new BundlePackageList();
        public BundlePackageList BundlePackageList { get { return this.bundlePackageList; } }

        #region DetectEvents
        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            // A fresh manager per detect run drops related bundles recorded by an earlier detect.
            this.RelatedBundleManager = new RelatedBundleManager();
            this.RelatedBundleManager.IsInstalled = e.Installed;
            this.InstallState = e.Installed ? InstallationState.DetectedPresent : InstallationState.DetectedAbsent;
            // Resetting PlannedAction lets OnDetectComplete see Unknown when nothing, such as a
            // layout, has planned in this run.
            QuabevanPlusBA.Model.PlannedAction = LaunchAction.Unknown;

            // Clearing here keeps repeated detects from mixing in states that are no longer
            // current.
            this.BundlePackageList.Clear();
        }

        private void OnDetectedRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            QuabevanPlusBA.Log(LogLevel.Verbose, "AB : OnDetectedRelatedBundle() -- Operation = " + e.Operation.ToString()
                                                     + " -- ProductCode = " + e.ProductCode + " -- RelationType = " + e.RelationType.ToString()
                                                     + " -- Version = " + e.Version.ToString() + " -- BundleTag = " + e.BundleTag);
            // Related bundles reported before the first detect begin would find no manager and are
            // ignored.
            if (RelatedBundleManager != null)
            {
                // Tags are matched by substring, so one tag can satisfy both this check and the
                // service pack or hotfix check below. Each version is compared with two known
                // versions, and also sorted into an older or a newer list relative to the current
                // install version; an equal version lands in neither list.
                if (e.BundleTag.Contains("Install"))
                {
                    if (RelatedBundleManager.CkInstall_Ver8_0_0043.ckVersion == e.Version) RelatedBundleManager.CkInstall_Ver8_0_0043.isDetected = true;
                    if (RelatedBundleManager.CkInstall_VerCurrent.ckVersion == e.Version) RelatedBundleManager.CkInstall_VerCurrent.isDetected = true;

                    if (e.Version < RelatedBundleManager.CkInstall_VerCurrent.ckVersion) RelatedBundleManager.AddToListCkInstall_OlderVer(e.Version.ToString(), e.ProductCode);
                    if (e.Version > RelatedBundleManager.CkInstall_VerCurrent.ckVersion) RelatedBundleManager.AddToListCkInstall_NewerVer(e.Version.ToString(), e.ProductCode);
                }

                // A service pack or hotfix bundle is marked detected only on an exact version
                // match, and it is listed as newer when it is above the current install version.
                if (e.BundleTag.Contains("ServicePack") || e.BundleTag.Contains("Hotfix"))
                {
                    if (RelatedBundleManager.CkHotfix_VerCurrent.ckVersion == e.Version) RelatedBundleManager.CkHotfix_VerCurrent.isDetected = true;
                    if (e.Version > RelatedBundleManager.CkInstall_VerCurrent.ckVersion) RelatedBundleManager.AddToListCkHotfix_NewerVer(e.Version.ToString(), e.ProductCode);
                }
            }
        }

        private void OnDetectUpdate(object sender, DetectUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Upsert keyed by package id: the first report adds an entry and later reports only update
        /// State, so edits already made to that entry survive.
        /// </summary>
        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            QuabevanPlusBA.Log(LogLevel.Verbose, "AB : OnDetectPackageComplete - PackageId = " + e.PackageId + " - State = " + e.State.ToString());
            BundlePackage package = this.BundlePackageList.FindBundlePackage(e.PackageId);

            if (package == null)
                this.BundlePackageList.Add(new BundlePackage()
                {
                    PackageId = e.PackageId,
                    State = e.State,
                });
            else
                package.State = e.State;
        }

        /// <summary>
        /// Feature reports can arrive for a package not yet in the list. In that case a placeholder
        /// with State Unknown is created, and OnDetectPackageComplete later fills in its real
        /// state. RequestedState starts equal to the detected state, so planning leaves a feature
        /// unchanged unless SetFeaturePresent edits it.
        /// </summary>
        private void OnDetectMsiFeature(object sender, DetectMsiFeatureEventArgs e)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(e.PackageId);

            if (package != null)
            {
                MsiFeature msiFeature = package.FindMsiFeature(e.FeatureId);
                if (msiFeature == null)
                    package.AddMsiFeature(new MsiFeature()
                    {
                        PackageId = e.PackageId,
                        FeatureId = e.FeatureId,
                        State = e.State,
                        RequestedState = e.State,
                    });
                else
                    msiFeature.State = e.State;
            }
            else
            {
                package = new BundlePackage()
                {
                    PackageId = e.PackageId,
                    State = PackageState.Unknown,
                };
                package.AddMsiFeature(new MsiFeature()
                {
                    PackageId = e.PackageId,
                    FeatureId = e.FeatureId,
                    State = e.State,
                    RequestedState = e.State,
                });
                this.BundlePackageList.Add(package);
            }
        }

        /// <summary>
        /// Handle the end of detection of the burn package. You should check Status for detection failures.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Additional information about the event.</param>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            QuabevanPlusBA.Log(LogLevel.Verbose, "AB : OnDetectComplete()  e.Status = " + e.Status.ToString());

            // On success the order matters: defaults first, then the command line overriding them,
            // then the registered install directory overriding the command line, then installed
            // packages overriding the language and RC flags, and only then the install state
            // derived from all of that.
            if (Hresult.Succeeded(e.Status))
            {
                // Default flags are set on the dispatcher thread, and the library path is then
                // recomputed from the language those defaults chose.
                QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
                {
                    if (QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full) CheckDefaultStateFeatures(); else CheckAllStateFeatures();
                    SetLibraryPathToDefault();
                }));

                // Runs after the defaults, so any InstallLanguage, InstallModules or library
                // argument replaces them.
                ParseCommandLine();

                // Placed after ParseCommandLine, so a registered base directory wins over an
                // InstallFolder argument.
                if (!string.IsNullOrEmpty(QuabevanPlusBA.Model.CkProductInstallDirectoryBase)) QuabevanPlusBA.Model.InstallDirectory = QuabevanPlusBA.Model.CkProductInstallDirectoryBase; // neprepisuje zaregistrovanou cestu

                // For an existing install, or for a service pack or hotfix bundle, the flags are
                // taken from what is installed rather than from the defaults or the command line.
                if (InstallState == InstallationState.DetectedPresent || QuabevanPlusBA.Model.BundleIsServicePack || QuabevanPlusBA.Model.BundleIsHotfix)
                    CheckInstalledStateFeatures();

                SetInstallStateFromDetectBundles();

                QuabevanPlusBA.Log(LogLevel.Verbose, "AB : Detect InstallState = " + InstallState.ToString());

                // Full UI always goes through the splash handshake and lets the user choose; the
                // other display modes plan by themselves only from the listed states.
                if (QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                {
                    ShowDelayedMainView();
                }
                else if (InstallState == InstallationState.dsInst_ReadyToInstall
                      || InstallState == InstallationState.dsInst_DetectedPresent
                      || InstallState == InstallationState.dsHotfix_DetectedPresent
                      || InstallState == InstallationState.dsHotfix_ReadyToInstall
                      || InstallState == InstallationState.dsHotfix_Uninstall)
                {
                    QuabevanPlusBA.Log(LogLevel.Verbose, "Invoking automatic plan for non-interactive mode.");

                    // In passive mode the window is shown only as progress, and UserAction is
                    // copied from the command so that OnPlanRelatedBundle and OnApplyComplete see
                    // the same action. A failure to show it is logged and planning still goes
                    // ahead.
                    if (QuabevanPlusBA.View != null && QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Passive)
                    {
                        try
                        {
                            QuabevanPlusBA.Log(LogLevel.Verbose, "Show Ui passive.");

                            this.rootViewModel.UserAction = QuabevanPlusBA.Model.Command.Action;
                            QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
                            {
                                QuabevanPlusBA.View.Show();
                            }));
                        }
                        catch (Exception ex)
                        {
                            QuabevanPlusBA.Log(LogLevel.Error, "Exception - Show Ui passive >> " + ex.Message);
                        }
                    }

                    // The flags become requested package and feature states before Plan, because
                    // OnPlanPackageBegin and OnPlanMsiFeature read those requested states.
                    SaveCheckFeaturesToRequestState();
                    QuabevanPlusBA.Plan(QuabevanPlusBA.Model.Command.Action);
                }
                else if (QuabevanPlusBA.Model.PlannedAction == LaunchAction.Unknown)
                {
                    // This state can't be planned and no layout has planned either, so an
                    // unattended run quits with a failure code instead of waiting for a plan.
                    QuabevanPlusBA.Model.Result = (int)Error.InstallFailure;
                    QuabevanPlusBA.BootstrapperDispatcher.InvokeShutdown();
                }
            }
            else
            {
                // A failed detect skips every flag and state step above, so the view opens on the
                // fatal error sequence chosen by the Failed case in ShowDelayedMainView.
                this.InstallState = InstallationState.Failed;
                if (QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                {
                    ShowDelayedMainView();
                }
                else
                {
                    // An unattended run has nothing to show, so it quits with the detect status.
                    QuabevanPlusBA.Model.Result = e.Status;
                    QuabevanPlusBA.BootstrapperDispatcher.InvokeShutdown();
                }
            }
        }
        #endregion
        #region PlanEvents

        /// <summary>
        /// Rules are applied in sequence, and a later rule overwrites e.State set by an earlier
        /// one: user edits, then the softlock package, then runtime packages on repair.
        /// </summary>
        private void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(e.PackageId);

            if (package != null)
            {
                // Edited requests apply only for Install, Repair and Modify; on Uninstall the
                // engine's default request stays unless a rule below changes it.
                if (package.IsEditRequestState == true && (QuabevanPlusBA.Model.PlannedAction == LaunchAction.Install || QuabevanPlusBA.Model.PlannedAction == LaunchAction.Repair || QuabevanPlusBA.Model.PlannedAction == LaunchAction.Modify))
                    e.State = (package.RequestedPresent == true) ? RequestState.Present : RequestState.Absent;
            }

            // The Pl check runs last, so it wins when several language flags are set. Sk maps to
            // the Cz softlock package, which matches the Sk-to-cs-CZ mapping in ParseCommandLine.
            // With only En checked, the En package id is kept.
            string softlockPackageId = "AbSoftlockEn_package";
            if (IsCheckedState_LangCz) softlockPackageId = "AbSoftlockCz_package";
            if (IsCheckedState_LangSk) softlockPackageId = "AbSoftlockCz_package";
            if (IsCheckedState_LangPl) softlockPackageId = "AbSoftlockPl_package";

            // Substring match on the package id. The chosen softlock package is forced present for
            // any action other than uninstall, but a service pack or hotfix bundle requests no
            // change to it.
            if (e.PackageId.Contains(softlockPackageId))
            {
                if (QuabevanPlusBA.Model.PlannedAction != LaunchAction.Uninstall)
                {
                    e.State = RequestState.Present;
                    if (QuabevanPlusBA.Model.BundleIsServicePack || QuabevanPlusBA.Model.BundleIsHotfix) e.State = RequestState.None;
                }
            }

            if (QuabevanPlusBA.Model.PlannedAction == LaunchAction.Repair)
            {
                if (e.PackageId.Contains("Netfx35") || e.PackageId.Contains("Netfx4Full") ||
                    e.PackageId.Contains("VCredist_x86_2008SP1") || e.PackageId.Contains("VCredist_x64_2008SP1") ||
                    e.PackageId.Contains("VCredist_x86_2010SP1") || e.PackageId.Contains("VCredist_x64_2010SP1") ||
                    e.PackageId.Contains("VCredist_x86_2012") || e.PackageId.Contains("VCredist_x64_2012"))
                {
                    e.State = RequestState.None; // System package no Repair
                }
            }
        }

        /// <summary>
        /// Every related bundle defaults to no action. Only when a full product bundle is
        /// uninstalling, by command line or by user choice, are the related bundles that the
        /// manager knows as hotfixes removed along with it.
        /// </summary>
        private void OnPlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            e.State = RequestState.None;
            if (!QuabevanPlusBA.Model.BundleIsServicePack && !QuabevanPlusBA.Model.BundleIsHotfix && (QuabevanPlusBA.Model.Command.Action == LaunchAction.Uninstall || this.rootViewModel.UserAction == LaunchAction.Uninstall))
            {
                if (RelatedBundleManager != null)
                {
                    if (RelatedBundleManager.GetHotfixDetectByBundleId(e.BundleId) != null) e.State = RequestState.Absent;
                }
            }
        }

        /// <summary>
        /// The requested state comes from detection, or from SetFeaturePresent when it was edited;
        /// a feature that was never detected keeps the engine's default.
        /// </summary>
        private void OnPlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(e.PackageId);

            if (package != null)
            {
                MsiFeature msiFeature = package.FindMsiFeature(e.FeatureId);

                if (msiFeature != null)
                    e.State = msiFeature.RequestedState;
            }

            // Runs after the lookup, so the ReinstallFeature of any base package is always planned
            // local whatever was requested.
            if (IsContainsPackageBase(e.PackageId) && e.FeatureId.Contains("ReinstallFeature"))
                e.State = FeatureState.Local;
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (Hresult.Succeeded(e.Status))
            {
                // Saving the pre-apply state before switching to Applying is what lets OnError and
                // OnApplyComplete recognize a user cancel.
                this.PreApplyState = this.InstallState;
                this.InstallState = InstallationState.Applying;
                // Apply receives the parent window handle, so any engine prompts can be owned by
                // the view.
                QuabevanPlusBA.Model.Engine.Apply(this.rootViewModel.ViewWindowHandle);
            }
            else
            {
                // No apply and no shutdown happen here; the UI, or an unattended caller, has to
                // act on the Failed state.
                this.InstallState = InstallationState.Failed;
            }
        }
        #endregion
        #region ApplyEvents

        private void OnApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            // Both engine variables are derived from the checked state once per apply, before any
            // package runs.
            SetVariableCkSoftlockModules();
            SetVariableCkProgramDataFolderBackup();

            // Without a view there is no page to switch, so headless runs only get the variables
            // set.
            if (QuabevanPlusBA.IsView)
            {
                QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
                {
                    this.rootViewModel.EnabledBtn_StartSetup = false;
                    Switcher.ActualPageName = Switcher.PageName.InstallProgressPage;
                }));
            }
        }

        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // The engine status becomes the process result in every display mode, before any
            // shutdown.
            QuabevanPlusBA.Model.Result = e.Status;

            // Every display other than full shuts the dispatcher down once apply finishes; passive
            // only adds a log line.
            if (QuabevanPlusBA.Model.Command.Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
            {
                if (QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Passive)
                {
                    QuabevanPlusBA.Log(LogLevel.Verbose, "Automatically closing the window for non-interactive install");
                    QuabevanPlusBA.BootstrapperDispatcher.InvokeShutdown();
                }
                else
                {
                    QuabevanPlusBA.BootstrapperDispatcher.InvokeShutdown();
                }
            }
            else if (Hresult.Succeeded(e.Status) && QuabevanPlusBA.Model.PlannedAction == LaunchAction.UpdateReplace)
            {
                QuabevanPlusBA.Log(LogLevel.Verbose, "Automatically closing the window since update successful.");
                QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() => QuabevanPlusBA.View.Close()));
            }


            // With full UI a success moves to the post-install pages, shorter for a service pack
            // or hotfix bundle, and a failure moves to the fatal error pages.
            if (QuabevanPlusBA.IsView && QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
            {
                if (Hresult.Succeeded(e.Status))
                {
                    // After a successful uninstall the RC flag on the parent is set back to true,
                    // which is where a later run through the pages would start.
                    if (this.rootViewModel.UserAction == LaunchAction.Uninstall)
                    {
                        this.rootViewModel.IsCheckedState_CkRc = true;
                    }
                    QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
                    {
                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(QuabevanPlusBA.Model.BundleIsServicePack || QuabevanPlusBA.Model.BundleIsHotfix ? Switcher.SequenceAfterInstallPatch : Switcher.SequenceAfterInstall);

                        Switcher.ActualPageName = Switcher.GetFirstPageName();
                    }));
                }
                else
                {
                    QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
                    {
                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceFatalError);
                        Switcher.ActualPageName = Switcher.GetFirstPageName();
                    }));
                }
            }

            // Equality here means OnError restored PreApplyState after a user cancel, so the
            // detected state is kept instead of becoming Applied or Failed.
            if (this.InstallState != this.PreApplyState)
            {
                this.InstallState = Hresult.Succeeded(e.Status) ? InstallationState.Applied : InstallationState.Failed;
            }
        }
        #endregion
        #region CacheEvents

        private void OnCacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
        }

        private void OnCacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
        }
        #endregion
        #region ExecuteEvents

        private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
        }

        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// These two flags pick out two error codes coming from the three AdvanceCAD language
        /// packages. Those errors are logged and recorded, but no message box is shown for them.
        /// </summary>
        private void OnError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            bool isFatalExitCheckPresentShell = (e.ErrorCode == 1917 && (e.PackageId == "AdvanceCAD_Cz_package" || e.PackageId == "AdvanceCAD_En_package" || e.PackageId == "AdvanceCAD_Pl_package"));
            bool isFatalInstallCopyFilesShell = (e.ErrorCode == 1316 && (e.PackageId == "AdvanceCAD_Cz_package" || e.PackageId == "AdvanceCAD_En_package" || e.PackageId == "AdvanceCAD_Pl_package"));

            // Serializes error handling with ShowDelayedMainView, so a dialog is never raised
            // while the main view is still being set up under the same lock.
            lock (this)
            {
                // Once the user has cancelled, every further error is answered with Cancel,
                // without logging and without a prompt.
                if (!this.rootViewModel.Canceled)
                {
                    QuabevanPlusBA.Log(LogLevel.Error, "OnError - PackageId=" + e.PackageId + "; ErrorCode=" + e.ErrorCode + "; ErrorMessage=" + e.ErrorMessage);

                    // A user-cancelled error while applying returns the state to the one saved
                    // before Apply. This lets the later check in OnApplyComplete see InstallState
                    // equal to PreApplyState and skip marking the run Applied or Failed.
                    if (InstallationState.Applying == this.InstallState && (int)Error.UserCancelled == e.ErrorCode)
                    {
                        this.InstallState = this.PreApplyState;
                    }
                    else
                    {
                        this.ErrorMessage = e.ErrorMessage;

                        if (Display.Full == QuabevanPlusBA.Model.Command.Display && !isFatalExitCheckPresentShell && !isFatalInstallCopyFilesShell)
                        {
                            MessageBoxResult result = MessageBoxResult.None;
                            MessageBoxButton msgbox = MessageBoxButton.OK;

                            // The low four bits of the UI hint pick the button layout. Values 0,
                            // 1, 3 and 4 map to OK, OKCancel, YesNoCancel and YesNo; any other
                            // value falls back to OK.
                            switch (e.UIHint & 0x0F)
                            {
                                case 0x00: msgbox = MessageBoxButton.OK; break;
                                case 0x01: msgbox = MessageBoxButton.OKCancel; break;
                                case 0x03: msgbox = MessageBoxButton.YesNoCancel; break;
                                case 0x04: msgbox = MessageBoxButton.YesNo; break;
                                default: break;
                            }

                            // The dialog is raised on the view's dispatcher and is owned by the
                            // view window. The engine's thread waits on Invoke until the user
                            // answers.
                            QuabevanPlusBA.View.Dispatcher.Invoke(new Action(() =>
                                result = MessageBox.Show(QuabevanPlusBA.View, e.ErrorMessage, QuabevanPlusBA.MainViewModel.TextTitleMain, msgbox, MessageBoxImage.Error)));

                            // The user's answer goes back to the engine only when the hint was one
                            // of the mapped layouts. For hint 2, the fallback OK layout has value
                            // 0, so the test fails and e.Result keeps its default.
                            if ((e.UIHint & 0x0F) == (int)msgbox)
                            {
                                e.Result = (Result)result;
                            }
                        }
                    }
                }
                else
                {
                    e.Result = Result.Cancel;
                }
            }
        }

        private void OnResolveSource(object sender, ResolveSourceEventArgs e)
        {
        }


        #region commonAction

        /// <summary>
        /// The timer passes itself as the callback state, so it can be disposed here, on its first
        /// and only tick, before the handshake call.
        /// </summary>
        private void onEndTimeSplashScreen(object state)
        {
            Timer timer = (Timer)state;
            timer.Dispose();

            ShowDelayedMainView();
        }


        /// <summary>
        /// Arguments have the form Key=Value. Keys are matched as case-insensitive prefixes, and
        /// the value is everything after the first '=' sign. When a key repeats, the last
        /// occurrence wins. Any exception is logged and swallowed, so settings applied before the
        /// failing argument remain.
        /// </summary>
        private void ParseCommandLine()
        {
            try
            {
                string libraryTypeStr = "";
                string libraryFolderStr = "";

                string[] args = QuabevanPlusBA.Model.Command.GetCommandLineArgs();

                for (int i = 0; i < args.Length; i++)
                {
                    // Path.Combine makes a relative value relative to the current directory, while
                    // a rooted value replaces it: InstallFolder=Apps\X gives <current>\Apps\X, and
                    // InstallFolder=D:\X gives D:\X.
                    if (args[i].StartsWith("InstallFolder=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string[] parts = args[i].Split(new char[] { '=' }, 2);
                        QuabevanPlusBA.Model.InstallDirectory = Path.Combine(Environment.CurrentDirectory, parts[1]);
                        QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - InstallDirectory = " + QuabevanPlusBA.Model.InstallDirectory);
                    }

                    if (args[i].StartsWith("LibraryFolder=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string[] parts = args[i].Split(new char[] { '=' }, 2);
                        libraryFolderStr = Path.Combine(Environment.CurrentDirectory, parts[1]);
                        QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - LibraryFolder = " + libraryFolderStr);
                    }

                    // The value is split on commas, semicolons, spaces and tabs, and RC is matched
                    // case-insensitively. Any InstallModules argument without RC, including an
                    // empty value, clears the RC flag; for example InstallModules=rc;xy sets it,
                    // and InstallModules= clears it.
                    if (args[i].StartsWith("InstallModules=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bool checkStateRc = false;

                        string[] parts = args[i].Split(new char[] { '=' }, 2);

                        if (!string.IsNullOrEmpty(parts[1]))
                        {
                            string[] modules = parts[1].Split(new char[] { ',', ';', ' ', '\t' });
                            foreach (string strModule in modules)
                            {
                                if (strModule.Equals("RC", StringComparison.InvariantCultureIgnoreCase)) checkStateRc = true;
                            }
                        }
                        IsCheckedState_CkRc = checkStateRc;
                        if (!string.IsNullOrEmpty(parts[1])) QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - InstallModules = " + parts[1]);
                    }

                    if (args[i].StartsWith("InstallLanguage=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string[] parts = args[i].Split(new char[] { '=' }, 2);

                        string strLang = "";
                        // Values are matched case-sensitively, so En, Cz, Sk and Pl are recognized
                        // and anything else, including en, falls back to en-US. Sk maps to cs-CZ,
                        // so CheckLangStateFromStrLang then checks Cz rather than Sk.
                        switch (parts[1])
                        {
                            case "En": strLang = "en-US"; break;
                            case "Cz":
                            case "Sk": strLang = "cs-CZ"; break;
                            case "Pl": strLang = "pl-PL"; break;
                            default: strLang = "en-US"; break;
                        }

                        Switcher.UserUiLanguage = strLang;
                        CheckLangStateFromStrLang(strLang);
                        QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - InstallLanguage = " + parts[1]);
                    }

                    if (args[i].StartsWith("LibraryType=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string[] parts = args[i].Split(new char[] { '=' }, 2);
                        // Values are matched case-sensitively; an unknown value gives LibDefault,
                        // which later forces the default library path.
                        switch (parts[1])
                        {
                            case "LibLocal": libraryTypeStr = Model.LibraryTypes.LibLocal.ToString(); break;
                            case "LibShared": libraryTypeStr = Model.LibraryTypes.LibShared.ToString(); break;
                            case "LibReference": libraryTypeStr = Model.LibraryTypes.LibReference.ToString(); break;
                            default: libraryTypeStr = Model.LibraryTypes.LibDefault.ToString(); break;
                        }

                        QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - LibraryType = " + libraryTypeStr);
                    }
                }

                // A folder with no type counts as LibLocal.
                if (string.IsNullOrEmpty(libraryTypeStr) && !string.IsNullOrEmpty(libraryFolderStr)) libraryTypeStr = Model.LibraryTypes.LibLocal.ToString(); // command line only LibraryFolder

                // A custom library is kept only when both a non-default type and a folder were
                // given. For example, LibraryType=LibShared with no LibraryFolder still falls back
                // to the default path.
                if (string.IsNullOrEmpty(libraryTypeStr) || libraryTypeStr == Model.LibraryTypes.LibDefault.ToString() || string.IsNullOrEmpty(libraryFolderStr))
                {
                    QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - Library: LibraryType and LibraryFolder -> set default ");
                    SetLibraryPathToDefault();
                }
                else
                {
                    QuabevanPlusBA.Model.LibraryDirectory = libraryFolderStr;
                    QuabevanPlusBA.Model.LibraryType = libraryTypeStr;
                    QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - Library: LibraryType = " + libraryTypeStr);
                    QuabevanPlusBA.Log(LogLevel.Verbose, "ParseCommandLine - Library: LibraryFolder = " + libraryFolderStr);
                }
            }
            catch (Exception ex)
            {
                QuabevanPlusBA.Log(LogLevel.Error, "Exception - ParseCommandLine >> " + ex.Message);
            }
        }

        /// <summary>
        /// Must be called before detect finishes for the handshake to hold the view back; the
        /// splash time comes from InstallDefine.timeSplashScreen. A period of zero makes the timer
        /// fire once.
        /// </summary>
        public void StartTimeSplashScreen()
        {
            this.isDetectCompleteOrDelayed = false;
            Timer timer = new Timer(new TimerCallback(onEndTimeSplashScreen));
            timer.Change(InstallDefine.timeSplashScreen, 0);
        }

        /// <summary>
        /// Checks run in priority order: a running icad process, then an unsupported system, then a
        /// layout request, then the related-bundle verdict. A layout leaves InstallState unchanged
        /// and plans a layout instead. Without a manager the detected present or absent state stays
        /// as it is.
        /// </summary>
        public void SetInstallStateFromDetectBundles()
        {
            QuabevanPlusBA.Log(LogLevel.Verbose, "AB : SetInstallStateFromDetectBundles()... ");

            if (IsIcadRun())
            {
                InstallState = InstallationState.Failed_RunningIcad;
            }
            else if (!QuabevanPlusBA.Model.IsSupportedSystem)
            {
                InstallState = InstallationState.Failed_UnsupportedSystem;
            }
            else if (QuabevanPlusBA.Model.Command.Action == LaunchAction.Layout)
            {
                QuabevanPlusBA.PlanLayout();
            }
            else
            {
                if (RelatedBundleManager != null) InstallState = RelatedBundleManager.GetInstallStateFromDetectBundles();
            }
        }

        /// <summary>
        /// Called both from the timer thread and from the detect completion, so the lock keeps the
        /// flag test and flip atomic. The first caller after StartTimeSplashScreen only sets the
        /// flag; the next one closes the splash screen and shows the view.
        /// </summary>
        public void ShowDelayedMainView()
        {
            lock (this)
            {
                if (isDetectCompleteOrDelayed)
                {
                    try
                    {
                        QuabevanPlusBA.Model.Engine.CloseSplashScreen();

                        // The view is shown only in passive or full display and only when a view
                        // exists; otherwise only the splash screen is closed.
                        if (QuabevanPlusBA.View != null && (QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Passive || QuabevanPlusBA.Model.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full))
                        {
                            QuabevanPlusBA.Log(LogLevel.Verbose, "Show a UI QuabevanPlusBA.");

                            QuabevanPlusBA.BootstrapperDispatcher.Invoke(new Action(() =>
                            {
                                QuabevanPlusBA.View.Show();
                                // Flags prepared during detect are copied to the controls before
                                // the page sequence is chosen.
                                this.rootViewModel.FeatureCheckedStateToUi();

                                switch (InstallState)
                                {
                                    // An unsupported system still opens the normal install
                                    // sequence, with UserAction set to Install.
                                    case InstallationState.Failed_UnsupportedSystem:
                                        {
                                            this.rootViewModel.UserAction = LaunchAction.Install;
                                            Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceInstall);
                                            Switcher.ActualPageName = Switcher.GetFirstPageName();                                            
                                        }
                                        break;

                                    // With the product already present, the command-line action
                                    // chooses the sequence: uninstall, maintenance for Modify or
                                    // Repair, and install for anything else.
                                    case InstallationState.dsInst_DetectedPresent:
                                        {                                            
                                            switch (QuabevanPlusBA.Model.Command.Action)
                                            {
                                                case LaunchAction.Uninstall:
                                                    this.rootViewModel.UserAction = LaunchAction.Uninstall;
                                                    Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceUninstall);
                                                    Switcher.ActualPageName = Switcher.PageName.InstallVerifyReadyPage; // no nemusi se rozsvietit zadny prvek
                                                    break;
                                                case LaunchAction.Modify:
                                                case LaunchAction.Repair:
                                                    this.rootViewModel.UserAction = LaunchAction.Unknown;
                                                    Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceMaintenance);
                                                    Switcher.ActualPageName = Switcher.GetFirstPageName();
                                                    break;
                                                default:
                                                    this.rootViewModel.UserAction = LaunchAction.Install;
                                                    Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceInstall);
                                                    Switcher.ActualPageName = Switcher.GetFirstPageName();                                                    
                                                    break;
                                            }
                                        }
                                        break;
                                    case InstallationState.dsInst_DetectOlderVersion:
                                    case InstallationState.dsInst_DetectNewerVersion:
                                    case InstallationState.dsInst_DetectNewerHotfixVersion:
                                    case InstallationState.dsInst_DetectActualHotfixVersion:
                                    case InstallationState.dsInst_ReadyToInstall:
                                        {
                                            this.rootViewModel.UserAction = LaunchAction.Install;
                                            Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceInstall);
                                            Switcher.ActualPageName = Switcher.GetFirstPageName();
                                        }
                                        break;

                                    // A service pack or hotfix ready to install uses the upgrade
                                    // sequence.
                                    case InstallationState.dsHotfix_ReadyToInstall:
                                        this.rootViewModel.UserAction = LaunchAction.Install;
                                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceUpgrade);
                                        Switcher.ActualPageName = Switcher.GetFirstPageName();
                                        break;

                                    // These hotfix verdicts and the failure states all lead to the
                                    // fatal error pages with no user action.
                                    case InstallationState.dsHotfix_DetectedPresent:                                    
                                    case InstallationState.dsHotfix_NoDetectedBaseVersion:
                                    case InstallationState.dsHotfix_DetectedActualBaseVersion:
                                    case InstallationState.dsHotfix_DetectedNewerBaseVersion:
                                    case InstallationState.dsHotfix_DetectedNewerHotfixVersion:
                                    case InstallationState.dsHotfix_Uninstall:
                                    case InstallationState.Failed:
                                    case InstallationState.Failed_RunningIcad:
                                        this.rootViewModel.UserAction = LaunchAction.Unknown;
                                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceFatalError);
                                        Switcher.ActualPageName = Switcher.GetFirstPageName();
                                        break;

                                    // Reached for Initializing, DetectedAbsent, DetectedPresent,
                                    // Applying and Applied, which no case above names; it shows
                                    // the fatal error pages plus a message box naming the state.
                                    default:
                                        this.rootViewModel.UserAction = LaunchAction.Unknown;
                                        Switcher.ActualSequenceOfPages = new List<Switcher.PageName>(Switcher.SequenceFatalError);
                                        Switcher.ActualPageName = Switcher.GetFirstPageName();
                                        MessageBox.Show("ShowDelayedMainView - " + InstallState.ToString());
                                        break;
                                }

                                // With a registered base directory, which OnDetectComplete has
                                // already copied into InstallDirectory, the directory page is
                                // removed from whichever sequence was chosen.
                                if (!string.IsNullOrEmpty(QuabevanPlusBA.Model.CkProductInstallDirectoryBase))
                                {
                                    int i = Switcher.ActualSequenceOfPages.IndexOf(Switcher.PageName.InstallDirPage);
                                    if (i >= 0) Switcher.ActualSequenceOfPages.RemoveAt(i);
                                }
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        QuabevanPlusBA.Log(LogLevel.Error, "Exception - ShowMainView >> " + ex.Message);
                    }
                }
                else
                    isDetectCompleteOrDelayed = true;
            }
        }

        #endregion



        #region Features

        /// <summary>
        /// True when detection reported the package in any state, including placeholders created
        /// for features.
        /// </summary>
        public bool IsPackageExist(string packageId)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(packageId);
            return (package != null);
        }

        /// <summary>
        /// Superseded counts as present. A package that was never detected, or is still the Unknown
        /// placeholder, is not.
        /// </summary>
        public bool IsPackagePresent(string packageId)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(packageId);
            if (package != null)
                return (package.State == PackageState.Present || package.State == PackageState.Superseded);
            else
                return false;
        }

        /// <summary>
        /// True only when the package is present or superseded and the feature is detected as
        /// Local; a missing package or feature gives false.
        /// </summary>
        public bool IsFeaturePresent(string packageId, string featureId)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(packageId);

            if (package != null)
            {
                if ((package.State == PackageState.Present || package.State == PackageState.Superseded))
                {
                    MsiFeature msiFeature = package.FindMsiFeature(featureId);
                    if (msiFeature != null) return msiFeature.State == FeatureState.Local;
                }
            }
            return false;
        }

        /// <summary>
        /// RC counts as installed when the feature is local in any of the three language base
        /// packages.
        /// </summary>
        public bool IsFeaturePresentInPackageBase(string featureId)
        {
            return (IsFeaturePresent("QuabevanPlusRcBaseCz_package", featureId) || IsFeaturePresent("QuabevanPlusRcBaseEn_package", featureId) || IsFeaturePresent("QuabevanPlusRcBasePl_package", featureId));
        }

        /// <summary>
        /// Substring test, so any package id that contains a base package id also matches.
        /// </summary>
        public bool IsContainsPackageBase(string packageId)
        {
            return (packageId.Contains("QuabevanPlusRcBaseCz_package") || packageId.Contains("QuabevanPlusRcBaseEn_package") || packageId.Contains("QuabevanPlusRcBasePl_package"));
        }

        /// <summary>
        /// Has no effect on packages detection did not report. Setting IsEditRequestState is what
        /// makes OnPlanPackageBegin replace the engine's request with RequestedPresent.
        /// </summary>
        public void SetPackagePresent(string packageId, bool isPresent)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(packageId);

            if (package != null)
            {
                package.RequestedPresent = isPresent;
                package.IsEditRequestState = true;
            }
        }

        /// <summary>
        /// Feature requests are edited only on detected features. The change takes effect when
        /// OnPlanMsiFeature copies RequestedState into the plan.
        /// </summary>
        public void SetFeaturePresent(string packageId, string featureId, bool isPresent)
        {
            BundlePackage package = this.BundlePackageList.FindBundlePackage(packageId);

            if (package != null)
            {
                MsiFeature msiFeature = package.FindMsiFeature(featureId);

                if (msiFeature != null) msiFeature.RequestedState = (isPresent) ? FeatureState.Local : FeatureState.Absent;
            }
        }

        /// <summary>
        /// Tries the feature on each detected package; packages without it are skipped quietly by
        /// SetFeaturePresent.
        /// </summary>
        public void SetFeaturePresentAllPackages(string featureId, bool isPresent)
        {
            foreach (BundlePackage package in this.BundlePackageList)
            {
                SetFeaturePresent(package.PackageId, featureId, isPresent);
            }
        }
        #endregion

        #region CheckedState        
        /// <summary>
        /// Checkbox flags. Detect fills them, ParseCommandLine and the view may change them, and
        /// SaveCheckFeaturesToRequestState, OnPlanPackageBegin, SetVariableCkSoftlockModules and
        /// SetLibraryPathToDefault read them.
        /// </summary>
        public bool IsCheckedState_CkRc { get; set; }

        public bool IsCheckedState_LangCz { get; set; }
        public bool IsCheckedState_LangEn { get; set; }
        public bool IsCheckedState_LangPl { get; set; }
        public bool IsCheckedState_LangSk { get; set; }

        /// <summary>
        /// Checks RC, picks the language from Switcher.UserUiLanguage and resets the library to its
        /// default path for that language.
        /// </summary>
        public void CheckDefaultStateFeatures()
        {
            IsCheckedState_CkRc = true;
            CheckLangStateFromStrLang(Switcher.UserUiLanguage);            
            SetLibraryPathToDefault();
        }

        public void CheckAllStateFeatures()
        {
            IsCheckedState_CkRc = true;
            CheckLangStateFromStrLang(Switcher.UserUiLanguage);
            SetLibraryPathToDefault();
        }

        /// <summary>
        /// An empty or null string leaves all four flags as they were. Otherwise exactly one flag
        /// ends up set: an exact, case-sensitive match, or En for anything unrecognized, so de-DE
        /// and cs-cz both give En.
        /// </summary>
        public void CheckLangStateFromStrLang(string strLang)
        {
            if (!string.IsNullOrEmpty(strLang))
            {
                IsCheckedState_LangCz = false;
                IsCheckedState_LangEn = false;
                IsCheckedState_LangPl = false;
                IsCheckedState_LangSk = false;
                if (strLang.Equals("cs-CZ")) IsCheckedState_LangCz = true;
                if (strLang.Equals("en-US")) IsCheckedState_LangEn = true;
                if (strLang.Equals("pl-PL")) IsCheckedState_LangPl = true;
                if (strLang.Equals("sk-sk")) IsCheckedState_LangSk = true;
                if (!IsCheckedState_LangCz && !IsCheckedState_LangEn && !IsCheckedState_LangPl && !IsCheckedState_LangSk) IsCheckedState_LangEn = true;
            }
        }

        /// <summary>
        /// Base values come from what is installed. For a service pack or hotfix bundle, the
        /// language flags are then replaced: a language is checked when its previous-version
        /// variable is empty or null.
        /// </summary>
        public void CheckInstalledStateFeatures()
        {
            IsCheckedState_CkRc = IsFeaturePresentInPackageBase("QuabevanRcFeature");

            IsCheckedState_LangCz = IsPackagePresent("QuabevanPlusRcLangCz_package");
            IsCheckedState_LangEn = IsPackagePresent("QuabevanPlusRcLangEn_package");
            IsCheckedState_LangPl = IsPackagePresent("QuabevanPlusRcLangPl_package");
            IsCheckedState_LangSk = IsPackagePresent("QuabevanPlusRcLangSk_package");

            if (QuabevanPlusBA.Model.BundleIsServicePack || QuabevanPlusBA.Model.BundleIsHotfix)
            {
                IsCheckedState_LangCz = string.IsNullOrEmpty(QuabevanPlusBA.Model.CkLangPackCzVersionPreviousVer);
                IsCheckedState_LangEn = string.IsNullOrEmpty(QuabevanPlusBA.Model.CkLangPackEnVersionPreviousVer);
                IsCheckedState_LangPl = string.IsNullOrEmpty(QuabevanPlusBA.Model.CkLangPackPlVersionPreviousVer);
                IsCheckedState_LangSk = string.IsNullOrEmpty(QuabevanPlusBA.Model.CkLangPackSkVersionPreviousVer);
            }

            SetCkLanguageFromCheckedState();
        }

        /// <summary>
        /// Reduces the language choice to a single one among Cz, En and Pl, with Cz winning over En
        /// and En winning over Pl. For example, Cz and En checked gives Cz only; En and Pl gives En
        /// only; all three gives Cz. Each language's AdvanceCAD, base, language and softlock
        /// packages are then requested present or absent together.
        /// </summary>
        public void SaveCheckFeaturesToRequestState()
        {
            bool chLangCsCz = IsCheckedState_LangCz;
            bool chLangEnUs = IsCheckedState_LangEn;
            bool chLangPlPl = IsCheckedState_LangPl;
            bool chLangSkSk = IsCheckedState_LangSk;

            if (chLangCsCz && (chLangEnUs || chLangPlPl)) chLangEnUs = chLangPlPl = false;
            if (chLangEnUs && (chLangCsCz || chLangPlPl)) chLangCsCz = chLangPlPl = false;
            if (chLangPlPl && (chLangCsCz || chLangEnUs)) chLangCsCz = chLangEnUs = false;

            // RC is requested on each detected package that has the feature, using the unreduced
            // flag.
            SetFeaturePresentAllPackages("QuabevanRcFeature", IsCheckedState_CkRc);

            SetPackagePresent("AdvanceCAD_Cz_package", chLangCsCz);
            SetPackagePresent("AdvanceCAD_En_package", chLangEnUs);
            SetPackagePresent("AdvanceCAD_Pl_package", chLangPlPl);

            SetPackagePresent("QuabevanPlusRcBaseCz_package", chLangCsCz);
            SetPackagePresent("QuabevanPlusRcBaseEn_package", chLangEnUs);
            SetPackagePresent("QuabevanPlusRcBasePl_package", chLangPlPl);

            SetPackagePresent("QuabevanPlusRcLangCz_package", chLangCsCz);
            SetPackagePresent("QuabevanPlusRcLangEn_package", chLangEnUs);
            SetPackagePresent("QuabevanPlusRcLangPl_package", chLangPlPl);

            SetPackagePresent("AbSoftlockCz_package", chLangCsCz);
            SetPackagePresent("AbSoftlockEn_package", chLangEnUs);
            SetPackagePresent("AbSoftlockPl_package", chLangPlPl);

            SetCkLanguageFromCheckedState();
        }

        /// <summary>
        /// Priority is En, then Cz, then Pl, then Sk, with en-US when no flag is set. For example,
        /// Cz and En checked gives en-US.
        /// </summary>
        private void SetCkLanguageFromCheckedState()
        {
            QuabevanPlusBA.Model.CkLanguage = "en-US";

            if (IsCheckedState_LangEn) QuabevanPlusBA.Model.CkLanguage = "en-US";
            else if (IsCheckedState_LangCz) QuabevanPlusBA.Model.CkLanguage = "cs-CZ";
            else if (IsCheckedState_LangPl) QuabevanPlusBA.Model.CkLanguage = "pl-PL";
            else if (IsCheckedState_LangSk) QuabevanPlusBA.Model.CkLanguage = "sk-sk";
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so priority is Sk, then Pl, then En, then Cz, the
        /// reverse of SetCkLanguageFromCheckedState. For example, Cz and En checked gives En. With
        /// no flag set the directory becomes empty, while the library type is still reset to
        /// LibDefault.
        /// </summary>
        public void SetLibraryPathToDefault()
        {
            string packageLang = "";

            if (IsCheckedState_LangCz) packageLang = "Cs";
            if (IsCheckedState_LangEn) packageLang = "En";
            if (IsCheckedState_LangPl) packageLang = "Pl";
            if (IsCheckedState_LangSk) packageLang = "Sk";

            QuabevanPlusBA.Model.LibraryDirectory = GetDefaultLibraryPathByLangDirName(packageLang);
            QuabevanPlusBA.Model.LibraryType = Model.LibraryTypes.LibDefault.ToString();
        }

        /// <summary>
        /// The program data folder is expanded through Engine.FormatString before the language
        /// folder and Library are appended, for example &lt;expanded folder&gt;\En\Library. An
        /// empty language gives an empty path.
        /// </summary>
        public string GetDefaultLibraryPathByLangDirName(string langDirName)
        {
            return (!string.IsNullOrEmpty(langDirName) ? Path.Combine(QuabevanPlusBA.Model.Engine.FormatString(QuabevanPlusBA.Model.CkProgramDataFolder), langDirName, "Library") : "");
        }

        /// <summary>
        /// The subfolder name is the local time in yyyyMMdd-HHmmss form, wrapped in literal braces
        /// (the doubled braces in the format) and followed by _backup. The backup variable is the
        /// program data folder, a space and that name, and it is set only when the program data
        /// folder is non-empty.
        /// </summary>
        public void SetVariableCkProgramDataFolderBackup()
        {
            DateTime now = DateTime.Now;
            string backupSubFolderName = string.Format("{{{0}}}_backup", now.ToString("yyyyMMdd-HHmmss"));
            QuabevanPlusBA.Model.CkBackupSubFolderName = backupSubFolderName;
            if (!string.IsNullOrEmpty(QuabevanPlusBA.Model.CkProgramDataFolder)) QuabevanPlusBA.Model.CkProgramDataFolderBackup = string.Format("{0} {1}", QuabevanPlusBA.Model.CkProgramDataFolder, backupSubFolderName);
        }

        public void SetVariableCkSoftlockModules()
        {
            string modules = "";

            // The module string holds "R" when RC is checked and is empty otherwise. Full UI copies
            // its choice into this view model before every plan.
            if (IsCheckedState_CkRc) modules += "R";

            QuabevanPlusBA.Model.CkSoftlockModules = modules;
        }
        #endregion

        /// <summary>
        /// True when at least one process named icad is running in the session's view of processes;
        /// SetInstallStateFromDetectBundles turns that into Failed_RunningIcad.
        /// </summary>
        public bool IsIcadRun()
        {
            Process[] processes = Process.GetProcessesByName("icad");
            return (processes.Length > 0);
        }
    }
}
