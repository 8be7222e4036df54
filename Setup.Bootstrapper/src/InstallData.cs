namespace Setup.Bootstrapper.InstallData
{
    using System.Collections;
    using System.Collections.Generic;

    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    /// <summary>
    /// The packages reported by detection, looked up by package id.
    /// </summary>
    public class BundlePackageList : IEnumerable<BundlePackage>
    {
        private List<BundlePackage> packages = new List<BundlePackage>();

        public void Add(BundlePackage package)
        {
            this.packages.Add(package);
        }

        public void Clear()
        {
            this.packages.Clear();
        }

        /// <summary>
        /// Returns the first package with this id, or null when none was detected.
        /// </summary>
        public BundlePackage FindBundlePackage(string packageId)
        {
            return this.packages.Find(p => p.PackageId == packageId);
        }

        public IEnumerator<BundlePackage> GetEnumerator()
        {
            return this.packages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// One detected package with its MSI features and the request state chosen in the wizard.
    /// </summary>
    public class BundlePackage
    {
        private List<MsiFeature> msiFeatures = new List<MsiFeature>();

        public string PackageId { get; set; }
        public PackageState State { get; set; }
        public bool RequestedPresent { get; set; }
        public bool IsEditRequestState { get; set; }

        /// <summary>
        /// Returns the feature with this id, or null when the package has none.
        /// </summary>
        public MsiFeature FindMsiFeature(string featureId)
        {
            return this.msiFeatures.Find(f => f.FeatureId == featureId);
        }

        public void AddMsiFeature(MsiFeature msiFeature)
        {
            this.msiFeatures.Add(msiFeature);
        }
    }

    /// <summary>
    /// One MSI feature: its detected state and the state to plan.
    /// </summary>
    public class MsiFeature
    {
        public string PackageId { get; set; }
        public string FeatureId { get; set; }
        public FeatureState State { get; set; }
        public FeatureState RequestedState { get; set; }
    }
}
