/*
 * Wraps one native license fulfillment record held in unmanaged memory so managed code can read
 * its fields. Each constructor allocates a block with AllocHGlobal, runs the native Construct on
 * it, and only then stores the pointer in m_pLicFID. The accessors dereference that pointer and
 * copy native character strings into managed strings. Dispose or the finalizer runs Destruct,
 * frees the block and nulls the pointer, so a wrapper must not be used after disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace LicenseToolsNetLib
{
    public class LicFulfillment : IDisposable
    {

        /// <summary>
        /// Owned native object. It is null until construction completes and again after release,
        /// and every accessor dereferences it without a check.
        /// </summary>
        unsafe LicenseAPI.LicFulfillment* m_pLicFID;

        /// <summary>
        /// Builds a separate native object from objectSrc in a block this wrapper owns, so
        /// disposing the wrapper frees only that block and never objectSrc.
        /// </summary>
        public unsafe LicFulfillment(LicenseAPI.LicFulfillment* objectSrc)
        {
            LicenseAPI.LicFulfillment* pNew = (LicenseAPI.LicFulfillment*)Marshal.AllocHGlobal(sizeof(LicenseAPI.LicFulfillment)).ToPointer();
            // Local shadow of the field. The field is assigned only after the try block, so a
            // throwing Construct leaves the field untouched.
            LicenseAPI.LicFulfillment* m_pLicFID;
            bool constructed = false;
            try
            {
                if (pNew != null)
                {
                    pNew->Construct(objectSrc);
                    m_pLicFID = pNew;
                }
                else
                {
                    m_pLicFID = null;
                }
                constructed = true;
            }
            finally
            {
                // constructed stays false only when Construct throws. The block is then freed here
                // and the exception propagates, so no half-built object is kept.
                if (!constructed)
                {
                    Marshal.FreeHGlobal((IntPtr)pNew);
                }
            }
            this.m_pLicFID = m_pLicFID;
        }

        /// <summary>
        /// Uses the same allocate, construct and commit steps as the constructor above, but calls
        /// the parameterless native Construct.
        /// </summary>
        public unsafe LicFulfillment()
        {
            LicenseAPI.LicFulfillment* pNew = (LicenseAPI.LicFulfillment*)Marshal.AllocHGlobal(sizeof(LicenseAPI.LicFulfillment)).ToPointer();
            LicenseAPI.LicFulfillment* m_pLicFID;
            bool constructed = false;
            try
            {
                if (pNew != null)
                {
                    pNew->Construct();
                    m_pLicFID = pNew;
                }
                else
                {
                    m_pLicFID = null;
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
            this.m_pLicFID = m_pLicFID;
        }

        /// <summary>
        /// Overwrites the existing native object in place from objectSrc. The wrapper keeps its own
        /// block and pointer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public unsafe void op_Assign(LicenseAPI.LicFulfillment* objectSrc)
        {
            this.m_pLicFID->op_Assign(objectSrc);
        }

        /// <summary>
        /// Passes the other wrapper's native pointer to the native compare, so o must be non-null
        /// and not yet disposed.
        /// </summary>
        public unsafe int compare(LicFulfillment o)
        {
            return this.m_pLicFID->compare(o.m_pLicFID);
        }

        private unsafe void ReleaseNative()
        {
            LicenseAPI.LicFulfillment* pLicFID = m_pLicFID;
            if (pLicFID != null)
            {
                pLicFID->Destruct();
                Marshal.FreeHGlobal((IntPtr)pLicFID);
                m_pLicFID = null;
            }
        }

        private unsafe void FinalizeNative()
        {
            LicenseAPI.LicFulfillment* pLicFID = m_pLicFID;
            if (pLicFID != null)
            {
                pLicFID->Destruct();
                Marshal.FreeHGlobal((IntPtr)pLicFID);
                m_pLicFID = null;
            }
        }

        /// <summary>
        /// Exposes the owned pointer without transferring ownership. The pointer becomes invalid
        /// once Dispose or the finalizer frees the block.
        /// </summary>
        public unsafe LicenseAPI.LicFulfillment* asLicFul()
        {
            return this.m_pLicFID;
        }

        /// <summary>
        /// Copies the native null-terminated UTF-16 text into a new managed string, so the result
        /// stays valid after the wrapper is disposed. The other string getters work the same way.
        /// </summary>
        public unsafe string getFulfillID()
        {
            return new string(this.m_pLicFID->getFulfillID());
        }

        public unsafe string getEntlID()
        {
            return new string(this.m_pLicFID->getEntlID());
        }

        public unsafe string getFeatures()
        {
            return new string(this.m_pLicFID->getFeatures());
        }

        public unsafe string getProductID()
        {
            return new string(this.m_pLicFID->getProductID());
        }

        public unsafe int getTrustedFlags()
        {
            return this.m_pLicFID->getTrustedFlags();
        }

        public unsafe string getExpirationDate()
        {
            return new string(this.m_pLicFID->getExpirationDate());
        }

        public unsafe UInt32 getCount()
        {
            return this.m_pLicFID->getCount();
        }

        public unsafe int getIsDisabled()
        {
            return this.m_pLicFID->getIsDisabled();
        }

        public unsafe int getType()
        {
            return this.m_pLicFID->getType();
        }

        public unsafe string getSN()
        {
            return new string(this.m_pLicFID->getSN());
        }

        public unsafe string getHardwareLock()
        {
            return new string(this.m_pLicFID->getHardwareLock());
        }

        public unsafe UInt32 getBorrowedCount()
        {
            return this.m_pLicFID->getBorrowedCount();
        }

        public unsafe string getParsedProductIDName()
        {
            return new string(this.m_pLicFID->getParsedProductIDName());
        }

        public unsafe string getParsedProductIDVersion()
        {
            return new string(this.m_pLicFID->getParsedProductIDVersion());
        }

        public unsafe string getDestCompName()
        {
            return new string(this.m_pLicFID->getDestCompName());
        }

        public unsafe string getPackage()
        {
            return new string(this.m_pLicFID->getPackage());
        }

        public unsafe string getStartDate()
        {
            return new string(this.m_pLicFID->getStartDate());
        }

        public unsafe string getHardwareLockFromLicense()
        {
            return new string(this.m_pLicFID->getHardwareLockFromLicense());
        }

        /// <summary>
        /// Both branches run Destruct, free the block and null the field. Nulling the field makes a
        /// second call find null and do nothing.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            if (Disposing)
            {
                LicenseAPI.LicFulfillment* pLicFID = m_pLicFID;
                if (pLicFID != null)
                {
                    pLicFID->Destruct();
                    Marshal.FreeHGlobal((IntPtr)pLicFID);
                    m_pLicFID = null;
                }
            }
            else
            {
                this.FinalizeNative();
            }
        }

        /// <summary>
        /// Suppressing finalization after an explicit release keeps the finalizer from running the
        /// same cleanup again.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LicFulfillment()
        {
            this.Dispose(false);
        }
    }
}
