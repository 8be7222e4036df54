/*
 * Console tool that reads the licence records of the trusted storage and prints every list kind
 * with each record's fields. It also removes expired records and tries one application activation.
 * A return of 0 from LicTools marks a failure, and the details come from the static error state.
 * The host name is read through a static call after the instance is disposed.
 */
using System;
using System.Collections;
using LicenseToolsNetLib;

namespace LicenseReport
{
    /// <summary>
    /// Lists the licences of the trusted storage by kind, cleans up the expired ones, tries an
    /// activation and prints the host name.
    /// </summary>
    class Program
    {
        static int Main()
        {
            using (LicTools licTools = new LicTools())
            {
                // If the store cannot be read, the error is printed and the program exits with
                // code 1 without listing anything.
                if (licTools.readTSLicenses() == 0)
                {
                    PrintLastError("Reading trusted storage failed");
                    return 1;
                }
                PrintLicenses("Trusted", licTools.getLicensesOK());
                PrintLicenses("Repairable (unexpired)", licTools.getLicensesRepair());
                PrintLicenses("Borrowed", licTools.getLicensesBorrowed());
                PrintLicenses("All", licTools.getAllLicenses());
                // These two calls delete records from the store and return the removed ones, which
                // are listed like the others.
                PrintLicenses("Removed, expired", licTools.cleanupExpiredLicenses());
                PrintLicenses("Removed, expired and borrowed", licTools.cleanupExpiredBorrowedLicenses());

                // A refused activation prints the error state, but the exit code stays 0.
                if (licTools.installApplicationLicense(1) == 0)
                    PrintLastError("Activation refused");
            }

            string hostName = null;
            // The name is written into the ref argument, not returned.
            LicTools.getThisHostName(ref hostName);
            Console.WriteLine("Host name: " + hostName);
            return 0;
        }

        static void PrintLicenses(string kind, ArrayList licenses)
        {
            Console.WriteLine(kind + ": " + licenses.Count);
            // Each record is disposed right after its line is printed, so the list passed in is
            // not usable afterwards.
            foreach (LicFulfillment licence in licenses)
            {
                using (licence)
                {
                    Console.WriteLine("  " + licence.getFulfillID() + ": product " + licence.getProductID()
                        + ", entitlement " + licence.getEntlID() + ", features " + licence.getFeatures()
                        + ", expires " + licence.getExpirationDate() + ", count " + licence.getCount()
                        + ", borrowed " + licence.getBorrowedCount() + ", type " + licence.getType()
                        + ", disabled " + licence.getIsDisabled() + ", trusted " + licence.getTrustedFlags()
                        + ", SN " + licence.getSN() + ", hardware lock " + licence.getHardwareLock());
                }
            }
        }

        static void PrintLastError(string what)
        {
            // All error values are static members of LicTools, so they describe the latest failed
            // call whichever instance made it.
            Console.WriteLine(what + ": " + LicTools.getLastError() + " (major " + LicTools.getMajorErrorNo()
                + ", minor " + LicTools.getMinorErrorNo() + ", ops " + LicTools.getOpsError()
                + ", sys " + LicTools.getSysErrorNo() + ")");
        }
    }
}
