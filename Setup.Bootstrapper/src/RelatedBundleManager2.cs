/*
 * Keeps one flat list of related bundles, each with an id, a version and a type parsed from its
 * tag. It also exposes filtered views of that list by type. AddRelatedBundle converts the tag with
 * GetBundleType and appends the entry. The three filtered properties are deferred LINQ queries, so
 * they reflect later additions and a list replaced through the setter. CkBundleData can resolve
 * the CURVER marker to the running bundle's version.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Setup.Bootstrapper
{
    public class RelatedBundleManager2
    {
        //////////////////////////////////////////////////////////////////////////
        private List<CkBundleData> relatedBundlesList = new List<CkBundleData>();
        public List<CkBundleData> RelatedBundlesList
        {
            set { relatedBundlesList = value; }
            get { return relatedBundlesList; }
        }
        public IEnumerable<CkBundleData> RelatedBundlesInstallList
        {
            // The query runs each time it is enumerated. Adding a bundle while enumerating it
            // throws InvalidOperationException.
            get { return RelatedBundlesList.Where(o => o.BundleType == BundleType.Install); }
        }
        public IEnumerable<CkBundleData> RelatedBundlesServicePackList
        {
            get { return RelatedBundlesList.Where(o => o.BundleType == BundleType.ServicePack); }
        }
        public IEnumerable<CkBundleData> RelatedBundlesHotfixList
        {
            get { return RelatedBundlesList.Where(o => o.BundleType == BundleType.Hotfix); }
        }

        //////////////////////////////////////////////////////////////////////////
        public static BundleType GetBundleType(string bundleTypeStr)
        {
            BundleType bundleType = BundleType.Unknown;
            // Uses the case-sensitive overload. "Hotfix" parses, while "hotfix" becomes Unknown.
            // Numeric strings also parse, so "1" gives ServicePack.
            if (!Enum.TryParse<BundleType>(bundleTypeStr, out bundleType))
                bundleType = BundleType.Unknown;
            return bundleType;
        }

        //////////////////////////////////////////////////////////////////////////
        public void AddRelatedBundle(string bundleId, Version bundleVersion, string bundleTag)
        {
            RelatedBundlesList.Add(new CkBundleData()
            {
                BundleId = bundleId,
                BundleVersion = bundleVersion,
                BundleType = GetBundleType(bundleTag)
            });
        }

        //////////////////////////////////////////////////////////////////////////
        public class CkBundleData
        {
            public const string currentVersionDef = "CURVER";

            /// <summary>
            /// Starts at 0.0 until a version is assigned.
            /// </summary>
            private Version bundleVersion = new Version();
            public Version BundleVersion
            {
                get { return bundleVersion; }
                set { bundleVersion = value; }
            }
            public String BundleVersionStr
            {
                get { return bundleVersion.ToString(); }
                // CURVER is replaced with QuabevanPlusBA.Model.BundleVersion before parsing. A
                // malformed string throws here.
                set { bundleVersion = new Version(string.Equals(currentVersionDef, value) ? QuabevanPlusBA.Model.BundleVersion : value); }
            }
            public String BundleId
            {
                get;
                set;
            }
            /// <summary>
            /// The attribute is metadata only. A new instance's BundleType is Install, the enum's
            /// zero member, until it is assigned.
            /// </summary>
            [DefaultValue(BundleType.Unknown)]
            public BundleType BundleType
            {
                get;
                set;
            }
        }
        //////////////////////////////////////////////////////////////////////////
        public enum BundleType
        {
            Install,
            ServicePack,
            Hotfix,
            Unknown
        }
    }
}
