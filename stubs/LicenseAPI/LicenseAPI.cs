// Stand-in for the maker's native licensing library (LicenseAPI), not the library itself. Its
// licence server always refuses: nothing is activated and no record is ever trusted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

/// <summary>
/// A string that holds its own zero-terminated UTF-16 copy of the characters.
/// </summary>
public unsafe struct AstString
{
    public char* chars;
}

namespace LicenseAPI
{
    /// <summary>
    /// Only named by the wrapper's unused user registration helpers.
    /// </summary>
    public struct LICUSERINFO
    {
    }

    /// <summary>
    /// A list of fulfilments: the count at offset 0 and the entry array at byte offset 12, each
    /// entry a 4-byte LicFulfillment. It belongs to the LicUtils that returned it.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct LICFULFILLMENTS
    {
        [FieldOffset(0)]
        public int count;
        [FieldOffset(12)]
        public LicFulfillment* entries;
    }

    /// <summary>
    /// One fulfilment record. The native object is only a handle to its data; the strings it
    /// hands out stay valid until Destruct.
    /// </summary>
    public unsafe struct LicFulfillment
    {
        private int handle;

        private Record Record
        {
            get { return Handles.Get<Record>(this.handle); }
        }

        public void Construct()
        {
            this.handle = Handles.Add(new Record());
        }

        public void Construct(LicFulfillment* objectSrc)
        {
            this.handle = Handles.Add(objectSrc->Record.Copy());
        }

        internal void Construct(Record record)
        {
            this.handle = Handles.Add(record);
        }

        public void Destruct()
        {
            this.Record.Free();
            Handles.Remove(this.handle);
            this.handle = 0;
        }

        public void op_Assign(LicFulfillment* objectSrc)
        {
            Record source = objectSrc->Record;
            this.Record.FilePath = source.FilePath;
            this.Record.Fields = new Dictionary<string, string>(source.Fields);
        }

        /// <summary>
        /// 0 for the same fulfilment id.
        /// </summary>
        public int compare(LicFulfillment* other)
        {
            return string.CompareOrdinal(this.Record.Field("FulfillID"), other->Record.Field("FulfillID"));
        }

        public char* getFulfillID() { return this.Record.Text("FulfillID"); }
        public char* getEntlID() { return this.Record.Text("EntlID"); }
        public char* getFeatures() { return this.Record.Text("Features"); }
        public char* getProductID() { return this.Record.Text("ProductID"); }
        public int getTrustedFlags() { return this.Record.TrustedFlags; }
        public char* getExpirationDate() { return this.Record.Text("ExpirationDate"); }
        public uint getCount() { return this.Record.UInt("Count"); }
        public int getIsDisabled() { return this.Record.Int("IsDisabled"); }
        public int getType() { return this.Record.Int("Type"); }
        public char* getSN() { return this.Record.Text("SN"); }
        public char* getHardwareLock() { return this.Record.Text("HardwareLock"); }
        public uint getBorrowedCount() { return this.Record.UInt("BorrowedCount"); }
        public char* getParsedProductIDName() { return this.Record.Text("ParsedProductIDName"); }
        public char* getParsedProductIDVersion() { return this.Record.Text("ParsedProductIDVersion"); }
        public char* getDestCompName() { return this.Record.Text("DestCompName"); }
        public char* getPackage() { return this.Record.Text("Package"); }
        public char* getStartDate() { return this.Record.Text("StartDate"); }
        public char* getHardwareLockFromLicense() { return this.Record.Text("HardwareLockFromLicense"); }
    }

    /// <summary>
    /// Reads and cleans up trusted storage. The native object is only a handle to the records
    /// read last and to the lists handed out, which live until Destruct.
    /// </summary>
    public unsafe struct LicUtils
    {
        private class Session
        {
            public List<Record> Records = new List<Record>();
            public List<IntPtr> Lists = new List<IntPtr>();
        }

        private static Dictionary<string, IntPtr> staticTexts = new Dictionary<string, IntPtr>();

        private int handle;

        private Session State
        {
            get { return Handles.Get<Session>(this.handle); }
        }

        public void Construct()
        {
            this.handle = Handles.Add(new Session());
        }

        public void Destruct()
        {
            foreach (IntPtr list in this.State.Lists)
            {
                LICFULFILLMENTS* fulfillments = (LICFULFILLMENTS*)list;
                for (int i = 0; i < fulfillments->count; i++)
                    fulfillments->entries[i].Destruct();
                Marshal.FreeHGlobal((IntPtr)fulfillments->entries);
                Marshal.FreeHGlobal(list);
            }
            Handles.Remove(this.handle);
            this.handle = 0;
        }

        /// <summary>
        /// Nonzero when the store was read; 0 with the last error set when it can't be.
        /// </summary>
        public int readTSLicenses()
        {
            try
            {
                this.State.Records = Store.ReadRecords();
                return 1;
            }
            catch (Exception e)
            {
                LastError.StoreFailed(e);
                return 0;
            }
        }

        public LICFULFILLMENTS* getLicensesOK()
        {
            return this.Collect(this.State.Records.FindAll(r => r.TrustedFlags != 0 && !r.IsExpired));
        }

        public LICFULFILLMENTS* getLicensesRepair()
        {
            return this.Collect(this.State.Records.FindAll(r => !r.IsExpired));
        }

        public LICFULFILLMENTS* getLicensesBorrowed()
        {
            return this.Collect(this.State.Records.FindAll(r => r.IsBorrowed));
        }

        public LICFULFILLMENTS* getAllLicenses()
        {
            return this.Collect(this.State.Records);
        }

        public LICFULFILLMENTS* cleanupExpiredLicenses()
        {
            return this.Cleanup(false);
        }

        public LICFULFILLMENTS* cleanupExpiredBorrowedLicenses()
        {
            return this.Cleanup(true);
        }

        public int installApplicationLicense(int bFirstActivationInThisSession)
        {
            return LastError.Refuse("the application licence", LastError.MinorApplicationLicense);
        }

        public int installEmergencyLicense()
        {
            return LastError.Refuse("the emergency licence", LastError.MinorEmergencyLicense);
        }

        /// <summary>
        /// Deletes from the store the expired records that are (or are not) borrowed, and returns
        /// those it deleted.
        /// </summary>
        private LICFULFILLMENTS* Cleanup(bool borrowed)
        {
            List<Record> removed = new List<Record>();
            try
            {
                foreach (Record record in this.State.Records.FindAll(r => r.IsExpired && r.IsBorrowed == borrowed))
                {
                    File.Delete(record.FilePath);
                    this.State.Records.Remove(record);
                    removed.Add(record);
                }
            }
            catch (Exception e)
            {
                LastError.StoreFailed(e);
            }
            return this.Collect(removed);
        }

        private LICFULFILLMENTS* Collect(List<Record> records)
        {
            LICFULFILLMENTS* fulfillments = (LICFULFILLMENTS*)Marshal.AllocHGlobal(sizeof(LICFULFILLMENTS));
            fulfillments->count = records.Count;
            fulfillments->entries = (LicFulfillment*)Marshal.AllocHGlobal(Math.Max(1, records.Count) * sizeof(LicFulfillment));
            for (int i = 0; i < records.Count; i++)
                fulfillments->entries[i].Construct(records[i].Copy());
            this.State.Lists.Add((IntPtr)fulfillments);
            return fulfillments;
        }

        /// <summary>
        /// Hands out a static string; the copy stays valid until the same getter is called again.
        /// </summary>
        private static char* StaticText(string name, string value)
        {
            lock (staticTexts)
            {
                IntPtr old;
                if (staticTexts.TryGetValue(name, out old))
                    Marshal.FreeHGlobal(old);
                IntPtr text = Marshal.StringToHGlobalUni(value);
                staticTexts[name] = text;
                return (char*)text;
            }
        }

        public static char* getLastError() { return StaticText("LastError", LastError.Text); }
        public static int getMajorErrorNo() { return LastError.Major; }
        public static int getOpsError() { return LastError.Ops; }
        public static int getMinorErrorNo() { return LastError.Minor; }
        public static int getSysErrorNo() { return LastError.Sys; }

        public static void resetLastError()
        {
            LastError.Reset();
        }

        /// <summary>
        /// 1 where the store holds a user registration record; nothing here writes one.
        /// </summary>
        public static int isUserRegistered()
        {
            return File.Exists(Store.PathOf(Store.UserRegistrationFile)) ? 1 : 0;
        }

        /// <summary>
        /// Marks the 2009 licence killed in the store; 1 when the mark was not there yet.
        /// </summary>
        public static int killIfUnKilled2009License()
        {
            try
            {
                string mark = Store.PathOf(Store.Killed2009MarkFile);
                if (File.Exists(mark))
                    return 0;
                Directory.CreateDirectory(Store.Folder);
                File.WriteAllText(mark, "killed");
                return 1;
            }
            catch (Exception e)
            {
                LastError.StoreFailed(e);
                return 0;
            }
        }

        /// <summary>
        /// Removes the 2009 kill mark; 1 when there was one.
        /// </summary>
        public static int unKill2009License()
        {
            try
            {
                string mark = Store.PathOf(Store.Killed2009MarkFile);
                if (!File.Exists(mark))
                    return 0;
                File.Delete(mark);
                return 1;
            }
            catch (Exception e)
            {
                LastError.StoreFailed(e);
                return 0;
            }
        }

        public static char* getThisHostName()
        {
            return StaticText("HostName", Dns.GetHostName());
        }

        public static void startOfflineActivation()
        {
            LastError.Refuse("the offline activation", LastError.MinorOfflineActivation);
        }

        // Nothing was ever activated, so there is no serial number, code or product to report.
        public static char* getSerialNumber() { return StaticText("SerialNumber", ""); }
        public static char* getActivationCode() { return StaticText("ActivationCode", ""); }
        public static char* getLastActivationProductName() { return StaticText("ProductName", ""); }
        public static char* getLastActivationProductVersion() { return StaticText("ProductVersion", ""); }

        public static void convertWCharToAstString(char* source, AstString* result)
        {
            result->chars = (char*)Marshal.StringToHGlobalUni(new string(source));
        }
    }
}
