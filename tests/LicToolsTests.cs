/*
 * Tests the licence wrapper against a store folder of plain Key=Value record files that each test
 * writes into a fresh temporary directory. LICENSEAPI_STORE points the wrapper at that folder. The
 * tests check how records are grouped by kind and how cleanup deletes expired files. They also
 * check how each failed call sets the static error state and how resetLastError clears it. A few
 * static helpers are covered too. Records in the lists the wrapper returns are disposable, and the
 * tests dispose them once read.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using LicenseToolsNetLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the wrapper on a temporary trusted storage that each test writes. The tests of this
    /// class change LICENSEAPI_STORE, so they run one after another.
    /// </summary>
    public class LicToolsTests : IDisposable
    {
        /// <summary>
        /// The folder name holds a new GUID, and xUnit creates one class instance per test, so each
        /// test starts from a store of its own.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "licstore-" + Guid.NewGuid().ToString("N"));

        public LicToolsTests()
        {
            Directory.CreateDirectory(store);
            Environment.SetEnvironmentVariable("LICENSEAPI_STORE", store);
            // The error state is static and shared by all LicTools instances, so it is cleared
            // here to keep an earlier test's failure out of this one.
            LicTools.resetLastError();
        }

        public void Dispose()
        {
            // The variable is cleared and the folder removed recursively, since tests leave record
            // files and user.reg inside it.
            Environment.SetEnvironmentVariable("LICENSEAPI_STORE", null);
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }

        private void WriteRecord(string fileName, params string[] lines)
        {
            // Each record is its own file with one Key=Value line per field.
            File.WriteAllLines(Path.Combine(store, fileName), lines);
        }

        private void WriteStore()
        {
            // The five records cover current, permanent, expired, borrowed, and
            // expired-and-borrowed, so every list kind has both members and non-members.
            WriteRecord("current.lic", "FulfillID=FID-CURRENT", "EntlID=ENT-1", "ProductID=QuabevanRC", "Features=RC", "ExpirationDate=2099-12-31", "Count=3", "Type=2", "SN=SN-1");
            WriteRecord("permanent.lic", "FulfillID=FID-PERMANENT", "ExpirationDate=permanent");
            WriteRecord("expired.lic", "FulfillID=FID-EXPIRED", "ExpirationDate=2001-01-01");
            WriteRecord("borrowed.lic", "FulfillID=FID-BORROWED", "ExpirationDate=2099-01-01", "BorrowedCount=2");
            WriteRecord("expired-borrowed.lic", "FulfillID=FID-EXPIRED-BORROWED", "ExpirationDate=2002-02-02", "BorrowedCount=1");
        }

        private static string[] Ids(ArrayList licenses)
        {
            // IDs are sorted so the assertions do not depend on the order the store is enumerated.
            // Every record is then disposed, so the list cannot be used again.
            string[] ids = licenses.Cast<LicFulfillment>().Select(l => l.getFulfillID()).OrderBy(id => id).ToArray();
            foreach (LicFulfillment licence in licenses)
                licence.Dispose();
            return ids;
        }

        [Fact]
        public void Licenses_AreListedByKind_WithTheirFields()
        {
            WriteStore();
            using (LicTools licTools = new LicTools())
            {
                Assert.NotEqual(0, licTools.readTSLicenses());

                // The test expects getLicensesOK to be empty here. getLicensesRepair should hold
                // the three unexpired records, the permanent one included. getLicensesBorrowed
                // should hold every record with a BorrowedCount, expired or not.
                Assert.Empty(Ids(licTools.getLicensesOK()));
                Assert.Equal(new[] { "FID-BORROWED", "FID-CURRENT", "FID-PERMANENT" }, Ids(licTools.getLicensesRepair()));
                Assert.Equal(new[] { "FID-BORROWED", "FID-EXPIRED-BORROWED" }, Ids(licTools.getLicensesBorrowed()));
                Assert.Equal(5, Ids(licTools.getAllLicenses()).Length);

                // A new getAllLicenses call is needed because Ids disposed the records of the
                // earlier calls.
                LicFulfillment current = licTools.getAllLicenses().Cast<LicFulfillment>().Single(l => l.getFulfillID() == "FID-CURRENT");
                Assert.Equal("ENT-1", current.getEntlID());
                Assert.Equal("QuabevanRC", current.getProductID());
                Assert.Equal("RC", current.getFeatures());
                Assert.Equal("2099-12-31", current.getExpirationDate());
                Assert.Equal(3u, current.getCount());
                Assert.Equal(2, current.getType());
                Assert.Equal("SN-1", current.getSN());
                // Trusted flags, hardware lock and borrowed count are absent from current.lic and
                // read back as zero or empty.
                Assert.Equal(0, current.getTrustedFlags());
                Assert.Equal("", current.getHardwareLock());
                Assert.Equal(0u, current.getBorrowedCount());
            }
        }

        [Fact]
        public void Cleanup_RemovesAndReturnsTheExpiredRecords()
        {
            WriteStore();
            using (LicTools licTools = new LicTools())
            {
                licTools.readTSLicenses();

                // Plain cleanup returns and deletes only the expired record without a borrowed
                // count; the expired borrowed record stays until its own cleanup call.
                Assert.Equal(new[] { "FID-EXPIRED" }, Ids(licTools.cleanupExpiredLicenses()));
                Assert.False(File.Exists(Path.Combine(store, "expired.lic")));
                Assert.True(File.Exists(Path.Combine(store, "expired-borrowed.lic")));

                Assert.Equal(new[] { "FID-EXPIRED-BORROWED" }, Ids(licTools.cleanupExpiredBorrowedLicenses()));
                Assert.Equal(new[] { "borrowed.lic", "current.lic", "permanent.lic" },
                    Directory.GetFiles(store).Select(Path.GetFileName).OrderBy(f => f).ToArray());
                // The in-memory list shrinks as well, without another readTSLicenses call.
                Assert.Equal(3, Ids(licTools.getAllLicenses()).Length);
            }
        }

        [Fact]
        public void Activation_IsRefused_WithTheErrorStateUntilReset()
        {
            using (LicTools licTools = new LicTools())
            {
                Assert.Equal(0, licTools.installApplicationLicense(1));
                Assert.Contains("refused", LicTools.getLastError());
                Assert.NotEqual(0, LicTools.getMajorErrorNo());
                int applicationMinor = LicTools.getMinorErrorNo();

                // Each failed call overwrites the error state, so the emergency install leaves a
                // different minor number than the application install did.
                Assert.Equal(0, licTools.installEmergencyLicense());
                Assert.NotEqual(applicationMinor, LicTools.getMinorErrorNo());

                // startOfflineActivation returns nothing, so its failure shows only through the
                // ops error, and the activation getters then give empty strings.
                LicTools.startOfflineActivation();
                Assert.NotEqual(0, LicTools.getOpsError());
                Assert.Equal("", LicTools.getSerialNumber());
                Assert.Equal("", LicTools.getActivationCode());
                Assert.Equal("", LicTools.getLastActivationProductName());

                // A single reset clears the message and every error number.
                LicTools.resetLastError();
                Assert.Equal("", LicTools.getLastError());
                Assert.Equal(0, LicTools.getMajorErrorNo());
                Assert.Equal(0, LicTools.getMinorErrorNo());
                Assert.Equal(0, LicTools.getOpsError());
            }
        }

        [Fact]
        public void ReadingTheStore_FailsWhenItIsNotAFolder_AndAMissingFolderIsEmpty()
        {
            string notAFolder = Path.Combine(store, "file.txt");
            File.WriteAllText(notAFolder, "");
            Environment.SetEnvironmentVariable("LICENSEAPI_STORE", notAFolder);
            using (LicTools licTools = new LicTools())
            {
                // A store path that names a file fails with 0, puts the path into the message and
                // sets a system error number.
                Assert.Equal(0, licTools.readTSLicenses());
                Assert.Contains(notAFolder, LicTools.getLastError());
                Assert.NotEqual(0, LicTools.getSysErrorNo());

                // The variable changes after construction yet the next read follows it, so the
                // path is taken at each readTSLicenses call; a folder that does not exist reads as
                // an empty store, not a failure.
                Environment.SetEnvironmentVariable("LICENSEAPI_STORE", Path.Combine(store, "missing"));
                Assert.NotEqual(0, licTools.readTSLicenses());
                Assert.Empty(licTools.getAllLicenses());
            }
        }

        [Fact]
        public void HostName_IsThisMachines()
        {
            string hostName = null;
            LicTools.getThisHostName(ref hostName);
            Assert.Equal(Dns.GetHostName(), hostName);
        }

        [Fact]
        public unsafe void ConvertSysStringToAstString_CopiesTheCharacters()
        {
            AstString result = default(AstString);
            // A pointer to a local struct is passed for the wrapper to fill; the text includes
            // non-ASCII letters, so the check covers characters beyond ASCII.
            LicTools.convertSysStringToAstString("Příliš žluťoučký", &result);
            Assert.Equal("Příliš žluťoučký", new string(result.chars));
        }

        [Fact]
        public void Compare_GoesByFulfilmentId_AndAssignCopiesTheRecord()
        {
            WriteRecord("a.lic", "FulfillID=FID-A", "ProductID=A");
            WriteRecord("b.lic", "FulfillID=FID-B", "ProductID=B");
            using (LicTools licTools = new LicTools())
            {
                licTools.readTSLicenses();
                LicFulfillment[] all = licTools.getAllLicenses().Cast<LicFulfillment>().OrderBy(l => l.getFulfillID()).ToArray();
                LicFulfillment a = all[0], b = all[1];
                using (LicFulfillment copy = new LicFulfillment())
                {
                    // Records with different fulfilment IDs compare as nonzero, while a record and
                    // its copy compare as 0 below.
                    Assert.NotEqual(0, a.compare(b));

                    unsafe { copy.op_Assign(a.asLicFul()); }
                    Assert.Equal(0, copy.compare(a));
                    Assert.Equal("A", copy.getProductID());

                    // a is disposed before copy is read, so the passing check shows that op_Assign
                    // gave copy its own data.
                    a.Dispose();
                    Assert.Equal("FID-A", copy.getFulfillID());
                }
                b.Dispose();
            }
        }

        [Fact]
        public void The2009Licence_IsKilledOnce_AndUnkilledOnce()
        {
            // Each call returns 1 when it changes the state and 0 when the state is already as
            // requested.
            Assert.Equal(1, LicTools.killIfUnKilled2009License());
            Assert.Equal(0, LicTools.killIfUnKilled2009License());
            Assert.Equal(1, LicTools.unKill2009License());
            Assert.Equal(0, LicTools.unKill2009License());
        }

        [Fact]
        public void UserRegistration_IsReadFromTheStore()
        {
            // Registration depends on a user.reg file in the store folder; once one with a strName
            // line exists, the call reports 1.
            Assert.Equal(0, LicTools.isUserRegistered());
            File.WriteAllText(Path.Combine(store, "user.reg"), "strName=Tester");
            Assert.Equal(1, LicTools.isUserRegistered());
        }
    }
}
