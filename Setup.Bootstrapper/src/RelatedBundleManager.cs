/*
 * Tracks the related bundles found during detection and reduces them to one installation state for
 * the setup UI. Callers record each detected bundle through one of the three AddTo methods. Each
 * of these creates a CkBundleData already flagged as detected and appends it to the older-install,
 * newer-install or newer-hotfix list. IsInstalled and the isDetected flags of the three fixed
 * CkBundleData fields are never set by this class itself. GetInstallStateFromDetectBundles takes
 * the highest version from each list and walks a priority chain, one for service pack or hotfix
 * bundles and another for ordinary install bundles. The CURVER marker makes a CkBundleData take
 * the running bundle's version, so QuabevanPlusBA.Model must be usable before this class is
 * constructed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Setup.Bootstrapper
{
    public class RelatedBundleManager
    {
        //////////////////////////////////////////////////////////////////////////
        public bool IsInstalled = false;
        /// <summary>
        /// These field initializers run SetVersion while the manager is constructed. A version
        /// string that new Version cannot parse throws there, so no manager gets built.
        /// </summary>
        public CkBundleData CkInstall_Ver8_0_0043 = new CkBundleData("8.0.0043.0", BundleType.install);
        /// <summary>
        /// Built from the CURVER marker, so its version is whatever
        /// QuabevanPlusBA.Model.BundleVersion holds at construction time.
        /// </summary>
        public CkBundleData CkInstall_VerCurrent = new CkBundleData(CkBundleData.currentVersionDef, BundleType.install);
        public CkBundleData CkHotfix_VerCurrent = new CkBundleData(CkBundleData.currentVersionDef, BundleType.hotfix);
        /// <summary>
        /// These stay null until the constructor body runs. The AddTo methods skip adding while a
        /// list is null.
        /// </summary>
        public List<CkBundleData> listCkInstall_OlderVer = null;
        public List<CkBundleData> listCkInstall_NewerVer = null;
        public List<CkBundleData> listCkHotfix_NewerVer = null;

        //////////////////////////////////////////////////////////////////////////
        public RelatedBundleManager()
        {
            listCkInstall_OlderVer = new List<CkBundleData>();
            listCkInstall_NewerVer = new List<CkBundleData>();
            listCkHotfix_NewerVer = new List<CkBundleData>();
        }

        //////////////////////////////////////////////////////////////////////////
        public InstallationViewModel.InstallationState GetInstallStateFromDetectBundles()
        {
            // Each of these returns null when its list is empty, which is why every use below
            // checks for null before reading isDetected.
            CkBundleData detectCkInstall_OlderVer = GetOlderVersionInstallDetect();
            CkBundleData detectCkInstall_NewerVer = GetLatestVersionInstallDetect();
            CkBundleData detectCkHotfix_NewerVer = GetLatestVersionHotfixDetect();

      // Logs the four inputs the decision below depends on, so a chosen state can be traced back
      // in the verbose log.
      QuabevanPlusBA.Log(LogLevel.Verbose, "AB : GetInstallStateFromDetectBundles() : BundleIsServicePack = " + QuabevanPlusBA.Model.BundleIsServicePack);
      QuabevanPlusBA.Log(LogLevel.Verbose, "AB : GetInstallStateFromDetectBundles() : BundleIsHotfix = " + QuabevanPlusBA.Model.BundleIsHotfix);
            QuabevanPlusBA.Log(LogLevel.Verbose, "AB : GetInstallStateFromDetectBundles() : IsInstalled = " + IsInstalled);
            QuabevanPlusBA.Log(LogLevel.Verbose, "AB : GetInstallStateFromDetectBundles() : Action = " + QuabevanPlusBA.Model.Command.Action);

            // The first matching branch wins, so the order is the priority. For example, a hotfix
            // bundle that is not installed, with both a newer hotfix and the current base version
            // detected, yields dsHotfix_DetectedNewerHotfixVersion because that check comes before
            // the base-version checks.
            if (QuabevanPlusBA.Model.BundleIsServicePack || QuabevanPlusBA.Model.BundleIsHotfix)
            {
                // Uninstall is reported only for an installed bundle. An installed bundle with any
                // other action falls through to DetectedPresent.
                if (IsInstalled && QuabevanPlusBA.Model.Command.Action == LaunchAction.Uninstall)
                    return InstallationViewModel.InstallationState.dsHotfix_Uninstall;
                else if (IsInstalled)
                    return InstallationViewModel.InstallationState.dsHotfix_DetectedPresent;
                else if (detectCkHotfix_NewerVer != null && detectCkHotfix_NewerVer.isDetected)
                    return InstallationViewModel.InstallationState.dsHotfix_DetectedNewerHotfixVersion;
                else if (detectCkInstall_NewerVer != null && detectCkInstall_NewerVer.isDetected)
                    return InstallationViewModel.InstallationState.dsHotfix_DetectedNewerBaseVersion;
                else if (CkInstall_VerCurrent.isDetected)
                    return InstallationViewModel.InstallationState.dsHotfix_DetectedActualBaseVersion;
        else if (QuabevanPlusBA.Model.BundleIsHotfix && !CkInstall_Ver8_0_0043.isDetected)
          return InstallationViewModel.InstallationState.dsHotfix_NoDetectedBaseVersion;
        else
                    return InstallationViewModel.InstallationState.dsHotfix_ReadyToInstall;
            }
            else
            {
                // For an install bundle a newer hotfix outranks a newer install, and a
                // current-version hotfix outranks an older install. With both an older install and
                // the current hotfix detected, the result is dsInst_DetectActualHotfixVersion.
                if (IsInstalled)
                    return InstallationViewModel.InstallationState.dsInst_DetectedPresent;
                else if (detectCkHotfix_NewerVer != null && detectCkHotfix_NewerVer.isDetected)
                    return InstallationViewModel.InstallationState.dsInst_DetectNewerHotfixVersion;
                else if (detectCkInstall_NewerVer != null && detectCkInstall_NewerVer.isDetected)
                    return InstallationViewModel.InstallationState.dsInst_DetectNewerVersion;
                else if (CkHotfix_VerCurrent.isDetected)
                    return InstallationViewModel.InstallationState.dsInst_DetectActualHotfixVersion;
                else if (detectCkInstall_OlderVer != null && detectCkInstall_OlderVer.isDetected)
                    return InstallationViewModel.InstallationState.dsInst_DetectOlderVersion;
                else
                    return InstallationViewModel.InstallationState.dsInst_ReadyToInstall;
            }
        }

        //////////////////////////////////////////////////////////////////////////
        public void AddToListCkInstall_OlderVer(string version, string bundleId)
        {
            // The list is null only if a caller assigned null to the public field. In that case
            // the detected bundle is silently dropped.
            if (listCkInstall_OlderVer != null)
            {
                CkBundleData ckBundleData = new CkBundleData(version, BundleType.install, bundleId);
                // Marked detected at once, because the state checks read isDetected and only
                // bundles reported by detection are added here.
                ckBundleData.isDetected = true;
                listCkInstall_OlderVer.Add(ckBundleData);
            }
        }

        //////////////////////////////////////////////////////////////////////////
        public void AddToListCkInstall_NewerVer(string version, string bundleId)
        {
            if (listCkInstall_NewerVer != null)
            {
                CkBundleData ckBundleData = new CkBundleData(version, BundleType.install, bundleId);
                ckBundleData.isDetected = true;
                listCkInstall_NewerVer.Add(ckBundleData);
            }
        }

        //////////////////////////////////////////////////////////////////////////
        public void AddToListCkHotfix_NewerVer(string version, string bundleId)
        {
            if (listCkHotfix_NewerVer != null)
            {
                CkBundleData ckBundleData = new CkBundleData(version, BundleType.hotfix, bundleId);
                ckBundleData.isDetected = true;
                listCkHotfix_NewerVer.Add(ckBundleData);
            }
        }

        //////////////////////////////////////////////////////////////////////////
        public CkBundleData GetOlderVersionInstallDetect()
        {
            CkBundleData bundleDataResult = null;
            // Keeps the highest version, using component-wise comparison: 7.10 beats 7.9. On equal
            // versions the earlier entry is kept, because only a strictly greater version replaces
            // it.
            foreach (CkBundleData bundleData in listCkInstall_OlderVer)
            {
                if (bundleDataResult == null || bundleData.ckVersion > bundleDataResult.ckVersion)
                    bundleDataResult = bundleData;
            }
            return bundleDataResult;
        }

        //////////////////////////////////////////////////////////////////////////
        public CkBundleData GetLatestVersionInstallDetect()
        {
            // Same selection as the older-install list: the highest version wins and the first of
            // equal versions is kept.
            CkBundleData bundleDataResult = null;
            foreach (CkBundleData bundleData in listCkInstall_NewerVer)
            {
                if (bundleDataResult == null || bundleData.ckVersion > bundleDataResult.ckVersion)
                    bundleDataResult = bundleData;
            }
            return bundleDataResult;
        }

        //////////////////////////////////////////////////////////////////////////
        public CkBundleData GetLatestVersionHotfixDetect()
        {
            // Same highest-version selection, applied to the newer-hotfix list.
            CkBundleData bundleDataResult = null;
            foreach (CkBundleData bundleData in listCkHotfix_NewerVer)
            {
                if (bundleDataResult == null || bundleData.ckVersion > bundleDataResult.ckVersion)
                    bundleDataResult = bundleData;
            }
            return bundleDataResult;
        }

        //////////////////////////////////////////////////////////////////////////
        public CkBundleData GetInstallDetectByBundleId(String bundleId)
        {
            // Searches only the newer-install list, not the older one. string.Equals is an
            // ordinal, case-sensitive comparison, and the first match is returned.
            foreach (CkBundleData bundleData in listCkInstall_NewerVer)
            {
                if (string.Equals(bundleId, bundleData.bundleId))
                    return bundleData;
            }
            return null;
        }

        //////////////////////////////////////////////////////////////////////////
        public CkBundleData GetHotfixDetectByBundleId(String bundleId)
        {
            // Ordinal, case-sensitive match over the newer-hotfix list only. Returns null when no
            // entry matches.
            foreach (CkBundleData bundleData in listCkHotfix_NewerVer)
            {
                if (string.Equals(bundleId, bundleData.bundleId))
                    return bundleData;
            }
            return null;
        }

        //////////////////////////////////////////////////////////////////////////
        public class CkBundleData
        {
      /// <summary>
      /// Marker value that SetVersion replaces with the running bundle's version string.
      /// </summary>
      public const string currentVersionDef = "CURVER";

            /// <summary>
            /// Parsed form of ckVersionStr, used for every version comparison in the manager.
            /// </summary>
            public Version ckVersion;
            public string ckVersionStr;
            public string bundleId;
            public bool isDetected = false;

      /// <summary>
      /// Without an id, bundleId is the empty string, so GetInstallDetectByBundleId only matches it
      /// when asked for an empty id.
      /// </summary>
      public CkBundleData(string version, BundleType bundleType)
            {
                isDetected = false;
                bundleId = "";
                SetVersion(version);
            }
            public CkBundleData(string version, BundleType bundleType, string bundleId)
            {
                isDetected = false;
                this.bundleId = bundleId;
                SetVersion(version);
            }


            /// <summary>
            /// Afterwards ckVersionStr holds the resolved string, never CURVER. new Version needs
            /// two to four numeric components; "1.02" parses as 1.2, while a single number such as
            /// "5" throws.
            /// </summary>
            public void SetVersion(string version)
            {
                ckVersionStr = version;
        if (string.Equals(currentVersionDef, ckVersionStr))
        {
          ckVersionStr = QuabevanPlusBA.Model.BundleVersion;
        }
                ckVersion = new Version(ckVersionStr);
            }
        }
        
        /// <summary>
        /// Each CkBundleData constructor takes this value as a parameter.
        /// </summary>
        public enum BundleType
        { 
            install,
            hotfix,
        }
    }
}
