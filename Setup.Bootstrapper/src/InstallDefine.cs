/*
 * Holds the shared constants the bootstrapper uses to name bundle packages, features and engine
 * variables, along with culture names, two timing values and per-language link targets. Every
 * member is a compile-time const except supportLanguages. Other code refers to these values by
 * constant name. The string value is what identifies the package, feature or variable, so editing
 * a value changes what it points to, while renaming a constant does not.
 */
namespace Setup.Bootstrapper 
{
    using System;


    /// <summary>
    /// A plain holder class with no instance state; all members are reached through the type name.
    /// </summary>
    class InstallDefine
    {
        // AdvanceCAD
        public const String packageId_AdvanceCAD_Cz = "AdvanceCAD_Cz_package";
        public const String packageId_AdvanceCAD_En = "AdvanceCAD_En_package";
        public const String packageId_AdvanceCAD_Pl = "AdvanceCAD_Pl_package";

        public const String packageId_AdvanceCAD_Patch = "AdvanceCAD_Patch_package";

        // QuabevanRC
        public const String packageId_MimeVanseCz = "MimeVanseCz_package";
        public const String packageId_MimeVanseEn = "MimeVanseEn_package";
        public const String packageId_MimeVansePl = "MimeVansePl_package";
        public const String packageId_MimeVanseSk = "MimeVanseSk_package";
        public const String packageId_MimeVanseCzPatch = "MimeVanseCzPatch_package";
        public const String packageId_MimeVanseEnPatch = "MimeVanseEnPatch_package";
        public const String packageId_MimeVansePlPatch = "MimeVansePlPatch_package";
        public const String packageId_MimeVanseSkPatch = "MimeVanseSkPatch_package";
        public const String packageId_MimeVanseCzHotfix = "MimeVanseCzHotfix_package";
        public const String packageId_MimeVanseEnHotfix = "MimeVanseEnHotfix_package";
        public const String packageId_MimeVansePlHotfix = "MimeVansePlHotfix_package";
        public const String packageId_MimeVanseSkHotfix = "MimeVanseSkHotfix_package";
        
        public const String packageId_QuabevanPlusRcLangCz = "QuabevanPlusRcLangCz_package";
        public const String packageId_QuabevanPlusRcLangEn = "QuabevanPlusRcLangEn_package";
        public const String packageId_QuabevanPlusRcLangPl = "QuabevanPlusRcLangPl_package";
        public const String packageId_QuabevanPlusRcLangSk = "QuabevanPlusRcLangSk_package";

        /// <summary>
        /// In the patch and hotfix identifiers below, the constant names contain "Lang" but the
        /// values do not; for example, packageId_QuabevanPlusRcLangCzPatch holds
        /// "QuabevanPlusRcCzPatch_package". Anything that builds or matches these identifiers from
        /// parts must follow the values, not the names.
        /// </summary>
        public const String packageId_QuabevanPlusRcLangCzPatch = "QuabevanPlusRcCzPatch_package";
        public const String packageId_QuabevanPlusRcLangEnPatch = "QuabevanPlusRcEnPatch_package";
        public const String packageId_QuabevanPlusRcLangPlPatch = "QuabevanPlusRcPlPatch_package";
        public const String packageId_QuabevanPlusRcLangSkPatch = "QuabevanPlusRcSkPatch_package";

        public const String packageId_QuabevanPlusRcLangCzHotfix = "QuabevanPlusRcCzHotfix_package";
        public const String packageId_QuabevanPlusRcLangEnHotfix = "QuabevanPlusRcEnHotfix_package";
        public const String packageId_QuabevanPlusRcLangPlHotfix = "QuabevanPlusRcPlHotfix_package";
        public const String packageId_QuabevanPlusRcLangSkHotfix = "QuabevanPlusRcSkHotfix_package";

        // AB
        public const String packageId_AbProtect = "AbProtect_package";
        public const String packageId_AbSoftlockCz = "AbSoftlockCz_package";
        public const String packageId_AbSoftlockEn = "AbSoftlockEn_package";
        public const String packageId_AbSoftlockPl = "AbSoftlockPl_package";

        public const String packageId_QuabevanPlusGTC = "QuabevanPlusGTC_package";
        public const String packageId_QuabevanPlusGTC_update = "QuabevanPlusGTC_update_package";

        // FeatureId
        public const String featureId_CkRc = "QuabevanRcFeature";
        public const String featureId_UserData = "UserData";
        public const String featureId_Reinstall = "ReinstallFeature";

        /// <summary>
        /// Names of bundle variables. The values are the keys used to read or write the variable,
        /// so a value here must match the variable name exactly.
        /// </summary>
        public const String variable_CkInstallFolder = "CkInstallFolder";
        public const String variable_CkLibraryFolder = "CkLibraryFolder";
        public const String variable_CkLibraryType = "CkLibraryType";
        public const String variable_CkInstallRcSubFolder = "CkInstallRcSubFolder";
        public const String variable_CkInstallFolderPreviousVer = "CkInstallFolderPreviousVer";
        public const String variable_CkVersionPreviousVer = "CkVersionPreviousVer";
        /// <summary>
        /// There is one previous-version variable per language pack, covering all four languages
        /// including Sk.
        /// </summary>
        public const String variable_CkLangPackCzVersionPreviousVer = "CkLangPackCzVersionPreviousVer";
        public const String variable_CkLangPackEnVersionPreviousVer = "CkLangPackEnVersionPreviousVer";
        public const String variable_CkLangPackPlVersionPreviousVer = "CkLangPackPlVersionPreviousVer";
        public const String variable_CkLangPackSkVersionPreviousVer = "CkLangPackSkVersionPreviousVer";
        public const String variable_CkProductCkInstallFolder = "CkProductCkInstallFolder";
        public const String variable_CkProductRcInstallFolder = "CkProductRcInstallFolder";

        public const String variable_CkProgramDataFolder = "CkProgramDataFolder";
        public const String variable_CkBackupFolderName = "CkBackupFolderName";
        public const String variable_CkProgramDataFolderBackup = "CkProgramDataFolderBackup";
        public const String variable_CkSoftlockModules = "CkSoftlockModules";

        /// <summary>
        /// Four of these values are the built-in WiX Burn variables WixBundleLayoutDirectory,
        /// WixBundleName, WixBundleVersion and WixBundleTag. CkBundleProductName is a
        /// bundle-specific name and not a built-in one.
        /// </summary>
        public const String variable_LayoutDirectory = "WixBundleLayoutDirectory";
        public const String variable_ProductName = "WixBundleName";
        public const String variable_CkBundleProductName = "CkBundleProductName";
        public const String variable_WixBundleVersion = "WixBundleVersion";
        public const String variable_WixBundleTag = "WixBundleTag";
       

        /// <summary>
        /// Three bundle kinds, identified by their tag text. Any string comparison against them
        /// depends on the exact spelling and case of these values.
        /// </summary>
        public const String bundleTagInstall = "Install";
        public const String bundleTagServicePack = "ServicePack";
        public const String bundleTagHotfix = "Hotfix";

        /// <summary>
        /// Culture names for the four languages. LangSk is written entirely in lower case, unlike
        /// the other three, so it matches them in style only under a case-insensitive comparison.
        /// </summary>
        public const String LangEn = "en-US";
        public const String LangCz = "cs-CZ";
        public const String LangPl = "pl-PL";
        public const String LangSk = "sk-sk";

        /// <summary>
        /// Lists three of the four culture names above; LangSk is not included. The readonly
        /// modifier fixes only the array reference, so the elements can still be reassigned at run
        /// time.
        /// </summary>
        static public readonly String[] supportLanguages = { LangEn, LangCz, LangPl };

        public const int licenceProdVersion = 200;

        public const int timeSplashScreen = 1500;
        public const int timeChangeTitleBar = 5000;

        /// <summary>
        /// Link targets come in three sets, Cz, En and Pl, each with the same nine keys: A1 to A3,
        /// B1 to B4, and C1 to C2. There is no Sk set.
        /// </summary>
        public const String HyperlinkCK_A1_Cz = "https://youtu.be/G2DeuhIOWO4";
        public const String HyperlinkCK_A2_Cz = "http://www.vendor-portal.example/cz/member/video/";
        public const String HyperlinkCK_A3_Cz = "http://www.vendor-portal.example/cz/member/events/";
        public const String HyperlinkCK_B1_Cz = "http://www.vendor-portal.example/cz/podpora.html";
        public const String HyperlinkCK_B2_Cz = "http://helpdesk.vendor-portal.example/";
        public const String HyperlinkCK_B3_Cz = "http://www.user-forum.example/";
        public const String HyperlinkCK_B4_Cz = "http://www.vendor-portal.example/cz/member/files/";
        public const String HyperlinkCK_C1_Cz = "http://www.vendor-portal.example/__files/upload/content/novinky-2018.pdf";
        public const String HyperlinkCK_C2_Cz = "http://www.vendor-portal.example/cz/member/files/";

        public const String HyperlinkCK_A1_En = "https://youtu.be/4woLIJ9-DiY";
        public const String HyperlinkCK_A2_En = "http://www.vendor-portal.example/en/member/video/";
        /// <summary>
        /// In the En and Pl sets, A3 and B3 hold empty strings, while the Cz set has values for
        /// them.
        /// </summary>
        public const String HyperlinkCK_A3_En = "";
        public const String HyperlinkCK_B1_En = "http://www.vendor-portal.example/en/podpora.html";
        public const String HyperlinkCK_B2_En = "http://helpdesk.vendor-portal.example/en";
        public const String HyperlinkCK_B3_En = "";
        public const String HyperlinkCK_B4_En = "http://www.vendor-portal.example/en/member/files/";
        public const String HyperlinkCK_C1_En = "http://www.vendor-portal.example/__files/upload/content/news-2018.pdf";
        public const String HyperlinkCK_C2_En = "http://www.vendor-portal.example/en/member/files/";

        public const String HyperlinkCK_A1_Pl = "https://youtu.be/oOj1uRF02EM";
        public const String HyperlinkCK_A2_Pl = "http://www.vendor-portal.example/pl/member/video/";
        public const String HyperlinkCK_A3_Pl = "";
        public const String HyperlinkCK_B1_Pl = "http://www.vendor-portal.example/pl/podpora.html";
        /// <summary>
        /// B2_Pl holds the same target as B2_En rather than a Pl-specific one.
        /// </summary>
        public const String HyperlinkCK_B2_Pl = "http://helpdesk.vendor-portal.example/en";
        public const String HyperlinkCK_B3_Pl = "";
        public const String HyperlinkCK_B4_Pl = "http://www.vendor-portal.example/pl/member/files/";
        public const String HyperlinkCK_C1_Pl = "http://www.vendor-portal.example/__files/upload/content/nowosci-2018.pdf";
        public const String HyperlinkCK_C2_Pl = "http://www.vendor-portal.example/pl/member/files/";
    }
}
