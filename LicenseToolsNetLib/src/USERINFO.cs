/*
 * Plain managed record of fifteen string fields. convertGSNetUSERINFOToGrUSERINFO copies these
 * fields, in declaration order, into native slots at byte offsets 0 through 56. Any field may be
 * null, which produces a zero slot.
 */
using System;

namespace LicenseToolsNetLib
{
    public class USERINFO
    {
        public System.String strCountry;
        public System.String strCompany;
        public System.String strName;
        public System.String strAdress;
        public System.String strTown;
        public System.String strRegion;
        public System.String strZip;
        public System.String strMail;
        public System.String strTel;
        public System.String strFax;
        public System.String strSeller;
        public System.String strActivity;
        public System.String strLicense;
        public System.String strInfoEmail;
        public System.String strCountryAbrev;
    }
}
