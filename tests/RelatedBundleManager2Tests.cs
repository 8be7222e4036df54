/*
 * Tests how RelatedBundleManager2 maps a tag string to a BundleType and sorts added bundles into
 * one list per type, besides a list of all bundles.
 */
using System;
using System.Linq;
using Setup.Bootstrapper;
using Xunit;
using BundleType = Setup.Bootstrapper.RelatedBundleManager2.BundleType;

namespace Tests
{
    public class RelatedBundleManager2Tests
    {
        [Theory]
        [InlineData("Install", BundleType.Install)]
        [InlineData("hotfix", BundleType.Unknown)]
        [InlineData("Upgrade", BundleType.Unknown)]
        public void GetBundleType_TakesOnlyTheExactTagName(string tag, BundleType expected)
        {
            Assert.Equal(expected, RelatedBundleManager2.GetBundleType(tag));
        }

        [Fact]
        public void RelatedBundles_AreFilteredByTheTypeOfTheirTag()
        {
            var manager = new RelatedBundleManager2();
            // Bundles enter the typed lists in the order added. The "Beta" tag matches no type, so
            // that bundle appears only in RelatedBundlesList, which holds all five.
            manager.AddRelatedBundle("{A}", new Version(8, 0, 43, 0), "Install");
            manager.AddRelatedBundle("{B}", new Version(8, 1), "ServicePack");
            manager.AddRelatedBundle("{C}", new Version(8, 1, 1), "Hotfix");
            manager.AddRelatedBundle("{D}", new Version(9, 0), "Install");
            manager.AddRelatedBundle("{E}", new Version(9, 1), "Beta");

            Assert.Equal(new[] { "{A}", "{D}" }, manager.RelatedBundlesInstallList.Select(b => b.BundleId));
            // Last() gives the bundle added last, so this checks that the stored version is the
            // one passed in, not a sorted maximum.
            Assert.Equal(new Version(9, 0), manager.RelatedBundlesInstallList.Last().BundleVersion);
            Assert.Equal(new[] { "{B}" }, manager.RelatedBundlesServicePackList.Select(b => b.BundleId));
            Assert.Equal(new[] { "{C}" }, manager.RelatedBundlesHotfixList.Select(b => b.BundleId));
            Assert.Equal(5, manager.RelatedBundlesList.Count);
        }
    }
}
