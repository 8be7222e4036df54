// Stand-in for the maker's native licensing library (LicenseAPI), not the library itself. Its
// licence server always refuses: nothing is activated and no record is ever trusted.
namespace LicenseAPI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Trusted storage: the folder named by LICENSEAPI_STORE, else one under the user's local
    /// application data. Each *.lic file in it is one fulfilment record.
    /// </summary>
    internal static class Store
    {
        public const string UserRegistrationFile = "user.reg";
        public const string Killed2009MarkFile = "2009.killed";

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("LICENSEAPI_STORE");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LicenseAPI", "TrustedStorage")
                    : folder;
            }
        }

        public static string PathOf(string fileName)
        {
            return Path.Combine(Folder, fileName);
        }

        /// <summary>
        /// A missing folder is an empty store; a path that is not a readable folder throws.
        /// </summary>
        public static List<Record> ReadRecords()
        {
            List<Record> records = new List<Record>();
            string folder = Folder;
            if (Directory.Exists(folder) || File.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.lic"))
                    records.Add(Record.Read(file));
            }
            return records;
        }
    }

    /// <summary>
    /// One fulfilment record: its Name=value fields as stored, and the file it came from. The
    /// UTF-16 copies handed out by Text stay valid until Free.
    /// </summary>
    internal unsafe class Record
    {
        public string FilePath;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        private List<IntPtr> texts = new List<IntPtr>();

        public static Record Read(string file)
        {
            Record record = new Record { FilePath = file };
            foreach (string line in File.ReadAllLines(file))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    record.Fields[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            return record;
        }

        public Record Copy()
        {
            return new Record { FilePath = this.FilePath, Fields = new Dictionary<string, string>(this.Fields) };
        }

        public string Field(string name)
        {
            string value;
            return this.Fields.TryGetValue(name, out value) ? value : "";
        }

        public char* Text(string name)
        {
            IntPtr text = Marshal.StringToHGlobalUni(Field(name));
            this.texts.Add(text);
            return (char*)text;
        }

        public int Int(string name)
        {
            int value;
            return int.TryParse(Field(name), out value) ? value : 0;
        }

        public uint UInt(string name)
        {
            uint value;
            return uint.TryParse(Field(name), out value) ? value : 0u;
        }

        /// <summary>
        /// Trust comes only from activation by the licence server, which always refuses here,
        /// so no record is trusted whatever its file says.
        /// </summary>
        public int TrustedFlags
        {
            get { return 0; }
        }

        /// <summary>
        /// A yyyy-MM-dd date before today has passed; "permanent" never expires.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                DateTime date;
                return DateTime.TryParseExact(Field("ExpirationDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    && date < DateTime.Today;
            }
        }

        public bool IsBorrowed
        {
            get { return UInt("BorrowedCount") > 0u; }
        }

        public void Free()
        {
            foreach (IntPtr text in this.texts)
                Marshal.FreeHGlobal(text);
            this.texts.Clear();
        }
    }

    /// <summary>
    /// The managed objects behind the 4-byte handles that the native structs hold.
    /// </summary>
    internal static class Handles
    {
        private static Dictionary<int, object> objects = new Dictionary<int, object>();
        private static int lastHandle = 0;

        public static int Add(object value)
        {
            lock (objects)
            {
                objects.Add(++lastHandle, value);
                return lastHandle;
            }
        }

        public static T Get<T>(int handle)
        {
            lock (objects)
            {
                return (T)objects[handle];
            }
        }

        public static void Remove(int handle)
        {
            lock (objects)
            {
                objects.Remove(handle);
            }
        }
    }

    /// <summary>
    /// The last failure, as the static error getters report it. Majors: 1 trusted storage could
    /// not be read or written, 2 the licence server refused. Minors name the refused operation.
    /// </summary>
    internal static class LastError
    {
        public const int MajorStore = 1;
        public const int MajorServerRefused = 2;
        public const int MinorApplicationLicense = 1;
        public const int MinorEmergencyLicense = 2;
        public const int MinorOfflineActivation = 3;
        public const int OpsRefused = 1;

        public static string Text = "";
        public static int Major, Minor, Ops, Sys;

        public static void Set(string text, int major, int minor, int ops, int sys)
        {
            Text = text;
            Major = major;
            Minor = minor;
            Ops = ops;
            Sys = sys;
        }

        public static void StoreFailed(Exception e)
        {
            Set("Trusted storage " + Store.Folder + " cannot be used: " + e.Message, MajorStore, 0, 0, e.HResult);
        }

        public static int Refuse(string what, int minor)
        {
            Set("The licence server refused " + what + ": this stand-in's licence server always refuses.", MajorServerRefused, minor, OpsRefused, 0);
            return 0;
        }

        public static void Reset()
        {
            Set("", 0, 0, 0, 0);
        }
    }
}
