/*
 * Wraps a native license utility object and converts its results into managed values. The
 * constructor allocates and constructs the native object the same way LicFulfillment does, and
 * instance methods call through m_pLicUtils. Static methods call native statics directly and need
 * no instance. Each license-list method reads a native fulfillment array and returns an ArrayList
 * of new LicFulfillment wrappers, each owning its own block that the caller must dispose. Two
 * private helpers fill a fixed-layout native user-info record with HGlobal strings from a USERINFO
 * and free them again slot by slot.
 */
using System;

namespace LicenseToolsNetLib
{
    using System.Runtime.InteropServices;

    public class LicTools : IDisposable
    {
        /// <summary>
        /// Explicit values fix each member's int value regardless of declaration order.
        /// </summary>
        public enum eAction : int
        {
            kReturn = 3,
            kRepair = 2,
            kActivate = 1,
            kUndefined = 0,
        }

        /// <summary>
        /// These are explicit int values. kPlanned is the zero value, so a defaulted variable of
        /// this type holds it.
        /// </summary>
        public enum eFNOMainteinanceEventType : int
        {
            kOngoingAccident = 2,
            kOngoing = 1,
            kPlanned = 0,
        }

        /// <summary>
        /// Owned native object. It is null after release, and instance methods dereference it
        /// without a check, so they must not be called after Dispose.
        /// </summary>
        unsafe LicenseAPI.LicUtils* m_pLicUtils;


        /// <summary>
        /// If the native Construct throws, the finally block frees the allocation and the field is
        /// never assigned, leaving it null.
        /// </summary>
        public unsafe LicTools()
        {
            LicenseAPI.LicUtils* pNew = (LicenseAPI.LicUtils*)Marshal.AllocHGlobal(sizeof(LicenseAPI.LicUtils)).ToPointer();
            LicenseAPI.LicUtils* m_pLicUtils;
            bool constructed = false;
            try
            {
                if (pNew != null)
                {
                    pNew->Construct();
                    m_pLicUtils = pNew;
                }
                else
                {
                    m_pLicUtils = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Marshal.FreeHGlobal((IntPtr)pNew);
                }
            }
            this.m_pLicUtils = m_pLicUtils;
        }
        /// <summary>
        /// Runs the native Destruct before freeing, then nulls the field so a repeated call finds
        /// null and does nothing.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            LicenseAPI.LicUtils* pLicUtils = m_pLicUtils;
            if (pLicUtils != null)
            {
                pLicUtils->Destruct();
                Marshal.FreeHGlobal((IntPtr)pLicUtils);
                m_pLicUtils = null;
            }
        }
        /// <summary>
        /// Performs the same cleanup as ReleaseNative and is reached from the finalizer through
        /// Dispose(false).
        /// </summary>
        private unsafe void FinalizeNative()
        {
            LicenseAPI.LicUtils* pLicUtils = m_pLicUtils;
            if (pLicUtils != null)
            {
                pLicUtils->Destruct();
                Marshal.FreeHGlobal((IntPtr)pLicUtils);
                m_pLicUtils = null;
            }
        }

        public unsafe int readTSLicenses()
        {
            return this.m_pLicUtils->readTSLicenses();
        }

        /// <summary>
        /// The error accessors call native statics and work without a LicTools instance. The error
        /// text is copied into a managed string.
        /// </summary>
        public static unsafe System.String getLastError()
        {
            return new string(LicenseAPI.LicUtils.getLastError());
        }

        public static int getMajorErrorNo()
        {
            return LicenseAPI.LicUtils.getMajorErrorNo();
        }

        public static int getOpsError()
        {
            return LicenseAPI.LicUtils.getOpsError();
        }

        public static int getMinorErrorNo()
        {
            return LicenseAPI.LicUtils.getMinorErrorNo();
        }

        public static int getSysErrorNo()
        {
            return LicenseAPI.LicUtils.getSysErrorNo();
        }

        public static void resetLastError()
        {
            LicenseAPI.LicUtils.resetLastError();
        }

        /// <summary>
        /// The native array header holds the element count as an int at offset 0 and a pointer to
        /// the first element at byte offset 12.
        /// </summary>
        public unsafe System.Collections.ArrayList getLicensesOK()
        {
            LicenseAPI.LICFULFILLMENTS* grLicensesOK = this.m_pLicUtils->getLicensesOK();
            System.Collections.ArrayList listLicensesOK = new System.Collections.ArrayList();
            // The count is reread from the header on every pass. A count of 0 yields an empty
            // list.
            for (int j = 0; j < *((int*)grLicensesOK); j += 1)
            {
                // Element j is addressed as the stored base pointer plus j*4 bytes, so with j = 2
                // the wrapper is built from base + 8. The wrapper constructs its own native object
                // from that address, so the list's entries do not share memory with the native
                // array.
                LicFulfillment dblic = new LicFulfillment((LicenseAPI.LicFulfillment*)(*((byte**)(((byte*)grLicensesOK) + 12)) + j * 4));
                listLicensesOK.Add(dblic);
            }

            return listLicensesOK;
        }

        /// <summary>
        /// Uses the same header layout and per-element wrapping as getLicensesOK, applied to the
        /// native repair list.
        /// </summary>
        public unsafe System.Collections.ArrayList getLicensesRepair()
        {
            LicenseAPI.LICFULFILLMENTS* grLicensesRepair = this.m_pLicUtils->getLicensesRepair();
            System.Collections.ArrayList listLicensesRepair = new System.Collections.ArrayList();
            for (int j = 0; j < *((int*)grLicensesRepair); j += 1)
            {
                LicFulfillment dblic = new LicFulfillment((LicenseAPI.LicFulfillment*)(*((byte**)(((byte*)grLicensesRepair) + 12)) + j * 4));
                listLicensesRepair.Add(dblic);
            }

            return listLicensesRepair;
        }

        /// <summary>
        /// Uses the same count-at-0 and pointer-at-12 layout as the other list getters.
        /// </summary>
        public unsafe System.Collections.ArrayList getLicensesBorrowed()
        {
            LicenseAPI.LICFULFILLMENTS* grLicensesBorrowed = this.m_pLicUtils->getLicensesBorrowed();
            System.Collections.ArrayList listLicensesBorrowed = new System.Collections.ArrayList();
            for (int j = 0; j < *((int*)grLicensesBorrowed); j += 1)
            {
                LicFulfillment dblic = new LicFulfillment((LicenseAPI.LicFulfillment*)(*((byte**)(((byte*)grLicensesBorrowed) + 12)) + j * 4));
                listLicensesBorrowed.Add(dblic);
            }

            return listLicensesBorrowed;
        }

        /// <summary>
        /// Uses the same count-at-0 and pointer-at-12 layout as the other list getters.
        /// </summary>
        public unsafe System.Collections.ArrayList getAllLicenses()
        {
            LicenseAPI.LICFULFILLMENTS* grLicensesAll = this.m_pLicUtils->getAllLicenses();
            System.Collections.ArrayList listLicensesAll = new System.Collections.ArrayList();
            for (int j = 0; j < *((int*)grLicensesAll); j += 1)
            {
                LicFulfillment dblic = new LicFulfillment((LicenseAPI.LicFulfillment*)(*((byte**)(((byte*)grLicensesAll) + 12)) + j * 4));
                listLicensesAll.Add(dblic);
            }
            return listLicensesAll;
        }

        /// <summary>
        /// Returns wrappers built from the array that the native cleanup call returns. It uses the
        /// same count and element layout as the list getters above.
        /// </summary>
        public unsafe System.Collections.ArrayList cleanupExpiredLicenses()
        {
            LicenseAPI.LICFULFILLMENTS* grLicensesExpired = this.m_pLicUtils->cleanupExpiredLicenses();
            System.Collections.ArrayList listLicensesExpired = new System.Collections.ArrayList();
            for (int j = 0; j < *((int*)grLicensesExpired); j += 1)
            {
                LicFulfillment dblic = new LicFulfillment((LicenseAPI.LicFulfillment*)(*((byte**)(((byte*)grLicensesExpired) + 12)) + j * 4));
                listLicensesExpired.Add(dblic);
            }
            return listLicensesExpired;
        }

        /// <summary>
        /// Uses the same layout and wrapping as cleanupExpiredLicenses, applied to the borrowed
        /// list.
        /// </summary>
        public unsafe System.Collections.ArrayList cleanupExpiredBorrowedLicenses()
        {
            LicenseAPI.LICFULFILLMENTS* grLicensesBorrowed = this.m_pLicUtils->cleanupExpiredBorrowedLicenses();
            System.Collections.ArrayList listLicensesBorrowed = new System.Collections.ArrayList();
            for (int j = 0; j < *((int*)grLicensesBorrowed); j += 1)
            {
                LicFulfillment dblic = new LicFulfillment((LicenseAPI.LicFulfillment*)(*((byte**)(((byte*)grLicensesBorrowed) + 12)) + j * 4));
                listLicensesBorrowed.Add(dblic);
            }

            return listLicensesBorrowed;
        }

        /// <summary>
        /// Static native query. Its int result is returned unchanged and needs no LicTools
        /// instance.
        /// </summary>
        public static int isUserRegistered()
        {
            return LicenseAPI.LicUtils.isUserRegistered();
        }

        /// <summary>
        /// The flag is passed to the native object unchanged as an Int32.
        /// </summary>
        public unsafe int installApplicationLicense(System.Int32 bFirstActivationInThisSession)
        {
            return this.m_pLicUtils->installApplicationLicense(bFirstActivationInThisSession);
        }

        public unsafe int installEmergencyLicense()
        {
            return this.m_pLicUtils->installEmergencyLicense();
        }

        public static int killIfUnKilled2009License()
        {
            return LicenseAPI.LicUtils.killIfUnKilled2009License();
        }

        public static int unKill2009License()
        {
            return LicenseAPI.LicUtils.unKill2009License();
        }

        /// <summary>
        /// The result comes back through the ref parameter, replacing whatever string strHostName
        /// held.
        /// </summary>
        public static unsafe void getThisHostName(ref System.String strHostName)
        {
            System.Char* newName = LicenseAPI.LicUtils.getThisHostName();
            strHostName = new string(newName);
        }

        public static void startOfflineActivation()
        {
            LicenseAPI.LicUtils.startOfflineActivation();
        }

        /// <summary>
        /// The static activation getters copy the returned native text into new managed strings, so
        /// no native buffer is held afterward.
        /// </summary>
        public static unsafe System.String getSerialNumber()
        {
            return new string(LicenseAPI.LicUtils.getSerialNumber());
        }

        public static unsafe System.String getActivationCode()
        {
            return new string(LicenseAPI.LicUtils.getActivationCode());
        }

        public static unsafe System.String getLastActivationProductName()
        {
            return new string(LicenseAPI.LicUtils.getLastActivationProductName());
        }

        public static unsafe System.String getLastActivationProductVersion()
        {
            return new string(LicenseAPI.LicUtils.getLastActivationProductVersion());
        }
        /// <summary>
        /// The native converter receives a temporary HGlobal UTF-16 copy that is freed as soon as
        /// it returns, so strResult must not keep that pointer.
        /// </summary>
        public static unsafe void convertSysStringToAstString(System.String strToConvert, AstString* strResult)
        {
            // StringToHGlobalUni allocates a null-terminated UTF-16 copy, and a null input gives a
            // zero pointer.
            void* pNativeString = Marshal.StringToHGlobalUni(strToConvert).ToPointer();
            LicenseAPI.LicUtils.convertWCharToAstString((System.Char*)pNativeString, strResult);
            Marshal.FreeHGlobal((IntPtr)pNativeString);
        }

        /// <summary>
        /// Writes a newly allocated HGlobal UTF-16 copy into *strResult. The caller owns it and
        /// must release it with FreeHGlobal, as freeGrUSERINFO does for the slot at offset 56.
        /// </summary>
        private static unsafe void convertSysStringToWChar(System.String strToConvert, System.Char** strResult)
        {
            *((void**)strResult) = Marshal.StringToHGlobalUni(strToConvert).ToPointer();
        }

        /// <summary>
        /// Releases the fifteen string pointers that convertGSNetUSERINFOToGrUSERINFO stored,
        /// walking the 4-byte slots from offset 56 down to 0. Each slot is read as a UInt32, so the
        /// layout matches a process with 4-byte pointers.
        /// </summary>
        private static unsafe void freeGrUSERINFO(LicenseAPI.LICUSERINFO* grUserInfo)
        {
            UInt32 grCountryAbrev = *((System.UInt32*)(((byte*)grUserInfo) + 56u));
            // A zero slot is skipped, and each freed slot is set to zero, so calling this twice
            // frees nothing the second time.
            if (grCountryAbrev != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grCountryAbrev));
                *((System.UInt32*)(((byte*)grUserInfo) + 56u)) = 0u;
            }

            UInt32 grInfoEmail = *((System.UInt32*)(((byte*)grUserInfo) + 52u));
            if (grInfoEmail != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grInfoEmail));
                *((System.UInt32*)(((byte*)grUserInfo) + 52u)) = 0u;
            }

            UInt32 grLicense = *((System.UInt32*)(((byte*)grUserInfo) + 48u));
            if (grLicense != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grLicense));
                *((System.UInt32*)(((byte*)grUserInfo) + 48u)) = 0u;
            }

            UInt32 grActivity = *((System.UInt32*)(((byte*)grUserInfo) + 44u));
            if (grActivity != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grActivity));
                *((System.UInt32*)(((byte*)grUserInfo) + 44u)) = 0u;
            }

            UInt32 grSeller = *((System.UInt32*)(((byte*)grUserInfo) + 40u));
            if (grSeller != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grSeller));
                *((System.UInt32*)(((byte*)grUserInfo) + 40u)) = 0u;
            }

            UInt32 grFax = *((System.UInt32*)(((byte*)grUserInfo) + 36u));
            if (grFax != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grFax));
                *((System.UInt32*)(((byte*)grUserInfo) + 36u)) = 0u;
            }

            UInt32 grTel = *((System.UInt32*)(((byte*)grUserInfo) + 32u));
            if (grTel != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grTel));
                *((System.UInt32*)(((byte*)grUserInfo) + 32u)) = 0u;
            }

            UInt32 grMail = *((System.UInt32*)(((byte*)grUserInfo) + 28u));
            if (grMail != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grMail));
                *((System.UInt32*)(((byte*)grUserInfo) + 28u)) = 0u;
            }

            UInt32 grZip = *((System.UInt32*)(((byte*)grUserInfo) + 24u));
            if (grZip != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grZip));
                *((System.UInt32*)(((byte*)grUserInfo) + 24u)) = 0u;
            }

            UInt32 grRegion = *((System.UInt32*)(((byte*)grUserInfo) + 20u));
            if (grRegion != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grRegion));
                *((System.UInt32*)(((byte*)grUserInfo) + 20u)) = 0u;
            }

            UInt32 grTown = *((System.UInt32*)(((byte*)grUserInfo) + 16u));
            if (grTown != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grTown));
                *((System.UInt32*)(((byte*)grUserInfo) + 16u)) = 0u;
            }

            UInt32 grAdress = *((System.UInt32*)(((byte*)grUserInfo) + 12u));
            if (grAdress != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grAdress));
                *((System.UInt32*)(((byte*)grUserInfo) + 12u)) = 0u;
            }

            UInt32 grName = *((System.UInt32*)(((byte*)grUserInfo) + 8u));
            if (grName != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grName));
                *((System.UInt32*)(((byte*)grUserInfo) + 8u)) = 0u;
            }

            UInt32 grCompany = *((System.UInt32*)(((byte*)grUserInfo) + 4u));
            if (grCompany != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grCompany));
                *((System.UInt32*)(((byte*)grUserInfo) + 4u)) = 0u;
            }

            UInt32 grCountry = *((System.UInt32*)(((byte*)grUserInfo) + 0u));
            if (grCountry != 0u)
            {
                Marshal.FreeHGlobal((IntPtr)((void*)grCountry));
                *((System.UInt32*)(((byte*)grUserInfo) + 0u)) = 0u;
            }
        }

        /// <summary>
        /// Fills the native record's fifteen slots in USERINFO field order, from offset 0 for
        /// strCountry through 56 for strCountryAbrev, each with a fresh HGlobal UTF-16 copy. A null
        /// field yields a zero slot, which freeGrUSERINFO later skips. The record holds these
        /// buffers until freeGrUSERINFO releases them.
        /// </summary>
        private static unsafe void convertGSNetUSERINFOToGrUSERINFO(USERINFO userInfo, LicenseAPI.LICUSERINFO* grUserInfo)
        {
            // The slot offsets here must stay in step with those in freeGrUSERINFO. Changing
            // either side alone would free the wrong buffer or leave one allocated.
            void* csCountry = Marshal.StringToHGlobalUni(userInfo.strCountry).ToPointer();
            *((void**)(((byte*)grUserInfo) + 0u)) = csCountry;
            void* csCompany = Marshal.StringToHGlobalUni(userInfo.strCompany).ToPointer();
            *((void**)(((byte*)grUserInfo) + 4u)) = csCompany;
            void* csName = Marshal.StringToHGlobalUni(userInfo.strName).ToPointer();
            *((void**)(((byte*)grUserInfo) + 8u)) = csName;
            void* csAdress = Marshal.StringToHGlobalUni(userInfo.strAdress).ToPointer();
            *((void**)(((byte*)grUserInfo) + 12u)) = csAdress;
            void* csTown = Marshal.StringToHGlobalUni(userInfo.strTown).ToPointer();
            *((void**)(((byte*)grUserInfo) + 16u)) = csTown;
            void* csRegion = Marshal.StringToHGlobalUni(userInfo.strRegion).ToPointer();
            *((void**)(((byte*)grUserInfo) + 20u)) = csRegion;
            void* csZip = Marshal.StringToHGlobalUni(userInfo.strZip).ToPointer();
            *((void**)(((byte*)grUserInfo) + 24u)) = csZip;
            void* csMail = Marshal.StringToHGlobalUni(userInfo.strMail).ToPointer();
            *((void**)(((byte*)grUserInfo) + 28u)) = csMail;
            void* csTel = Marshal.StringToHGlobalUni(userInfo.strTel).ToPointer();
            *((void**)(((byte*)grUserInfo) + 32u)) = csTel;
            void* csFax = Marshal.StringToHGlobalUni(userInfo.strFax).ToPointer();
            *((void**)(((byte*)grUserInfo) + 36u)) = csFax;
            void* csSeller = Marshal.StringToHGlobalUni(userInfo.strSeller).ToPointer();
            *((void**)(((byte*)grUserInfo) + 40u)) = csSeller;
            void* csActivity = Marshal.StringToHGlobalUni(userInfo.strActivity).ToPointer();
            *((void**)(((byte*)grUserInfo) + 44u)) = csActivity;
            void* csLicense = Marshal.StringToHGlobalUni(userInfo.strLicense).ToPointer();
            *((void**)(((byte*)grUserInfo) + 48u)) = csLicense;
            void* csInfoEmail = Marshal.StringToHGlobalUni(userInfo.strInfoEmail).ToPointer();
            *((void**)(((byte*)grUserInfo) + 52u)) = csInfoEmail;
            // The last slot is filled through convertSysStringToWChar, which stores the same kind
            // of HGlobal copy at offset 56.
            convertSysStringToWChar(userInfo.strCountryAbrev, (System.Char**)(((byte*)grUserInfo) + 56u));
        }

        /// <summary>
        /// Disposing selects ReleaseNative and finalization selects FinalizeNative. Both leave
        /// m_pLicUtils null.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            if (Disposing)
            {
                this.ReleaseNative();
            }
            else
            {
                this.FinalizeNative();
            }
        }

        /// <summary>
        /// GC.SuppressFinalize keeps the finalizer from repeating the cleanup after an explicit
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LicTools()
        {
            this.Dispose(false);
        }
    }
}
