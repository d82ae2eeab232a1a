/*
 * Plain data holders for a certification profile. ProfileInfoType keeps the profile's name,
 * status, RAS settings, CA choices, crypto source and renewal option as strings, and holds key,
 * subject and validity settings as Attribute objects. Attribute pairs a string value with
 * overrideable and critical flags. Its six subclasses add no members, so they differ only by type.
 * Setters store whatever they receive without checks, including null, and the only logic is the
 * lazy list in GetRasServiceAddress.
 */
using System;
using System.Collections.Generic;

namespace Com.Dallanix.ADSS.Client.API.Certification
{
    /// <summary>
    /// Each accessor pair reads or writes one private field directly. A new instance has every
    /// field null until it is set.
    /// </summary>
    public class ProfileInfoType
    {
        private String profileStatus;
        private String profileName;
        private String profileDescription;
        /// <summary>
        /// Flag-like settings such as autoProcessReq, enableRAS and rasClientAuth are kept as
        /// strings; this class neither parses nor validates their text.
        /// </summary>
        private String autoProcessReq;
        private String enableRAS;
        private String rasProfile;
        private String rasOriginatorID;
        private String rasClientAuth;
        private String rasClientAuthCert;
        /// <summary>
        /// Null until GetRasServiceAddress first runs, and again after SetRasServiceAddress(null).
        /// </summary>
        private List<String> rasServiceAddress;
        private String certTemplate;
        private String certPurpose;
        /// <summary>
        /// Attribute-typed settings also carry whether they may be overridden and whether they are
        /// critical. Null here means no Attribute object was set.
        /// </summary>
        private SubjectAltName subjectAltName;
        private String localCA;
        private String externalCA;
        private String cryptoSource;
        private KeyAlgo keyAlgo;
        private KeySize keySize;
        private SubjectDN subjectDN;
        private Validity validity;
        private ValidityUnit validityUnit;
        private String certRenewalOption;

        public String GetProfileStatus() {
            return profileStatus;
        }

        public void SetProfileStatus(String value) {
            this.profileStatus = value;
        }

        public String GetProfileName() {
            return profileName;
        }

        public void SetProfileName(String value) {
            this.profileName = value;
        }

        public String GetProfileDescription() {
            return profileDescription;
        }

        public void SetProfileDescription(String value) {
            this.profileDescription = value;
        }

        public String GetAutoProcessReq() {
            return autoProcessReq;
        }

        public void SetAutoProcessReq(String value) {
            this.autoProcessReq = value;
        }

        public String GetEnableRAS() {
            return enableRAS;
        }

        public void SetEnableRAS(String value) {
            this.enableRAS = value;
        }

        public String GetRasProfile() {
            return rasProfile;
        }

        public void SetRasProfile(String value) {
            this.rasProfile = value;
        }

        public String GetRasOriginatorID() {
            return rasOriginatorID;
        }

        public void SetRasOriginatorID(String value) {
            this.rasOriginatorID = value;
        }

        public String GetRasClientAuth() {
            return rasClientAuth;
        }

        public void SetRasClientAuth(String value) {
            this.rasClientAuth = value;
        }

        public String GetRasClientAuthCert() {
            return rasClientAuthCert;
        }

        public void SetRasClientAuthCert(String value) {
            this.rasClientAuthCert = value;
        }

        /// <summary>
        /// Creates and stores an empty list on the first call when none is set, so it never returns
        /// null. It returns the stored list itself, so adding to it changes the profile without any
        /// call to SetRasServiceAddress.
        /// </summary>
        public List<String> GetRasServiceAddress() {
            if ( rasServiceAddress == null ) {
                rasServiceAddress = new List<String>();
            }
            return rasServiceAddress;
        }

        /// <summary>
        /// Keeps the caller's list reference, so later changes to that list show through
        /// GetRasServiceAddress. Passing null makes the next get create a fresh empty list.
        /// </summary>
        public void SetRasServiceAddress(List<String> rasServiceAddress) {
            this.rasServiceAddress = rasServiceAddress;
        }

        public String GetCertTemplate() {
            return certTemplate;
        }

        public void SetCertTemplate(String value) {
            this.certTemplate = value;
        }

        public String GetCertPurpose() {
            return certPurpose;
        }

        public void SetCertPurpose(String value) {
            this.certPurpose = value;
        }

        public String GetLocalCA() {
            return localCA;
        }

        public void SetLocalCA(String value) {
            this.localCA = value;
        }

        public String GetExternalCA() {
            return externalCA;
        }

        public void SetExternalCA(String value) {
            this.externalCA = value;
        }

        public String GetCryptoSource() {
            return cryptoSource;
        }

        public void SetCryptoSource(String value) {
            this.cryptoSource = value;
        }

        public KeyAlgo GetKeyAlgo() {
            return keyAlgo;
        }

        public void SetKeyAlgo(KeyAlgo value) {
            this.keyAlgo = value;
        }

        public KeySize GetKeySize() {
            return keySize;
        }

        public void SetKeySize(KeySize value) {
            this.keySize = value;
        }

        public SubjectDN GetSubjectDN() {
            return subjectDN;
        }

        public void SetSubjectDN(SubjectDN value) {
            this.subjectDN = value;
        }

        public SubjectAltName GetSubjectAltName() {
            return subjectAltName;
        }

        public void SetSubjectAltName(SubjectAltName value) {
            this.subjectAltName = value;
        }

        public Validity GetValidity() {
            return validity;
        }

        public void SetValidity(Validity value) {
            this.validity = value;
        }

        public ValidityUnit GetValidityUnit() {
            return validityUnit;
        }

        public void SetValidityUnit(ValidityUnit value) {
            this.validityUnit = value;
        }

        public String GetCertRenewalOption() {
            return this.certRenewalOption;
        }

        public void SetCertRenewalOption(String value) {
            this.certRenewalOption = value;
        }
    }

    /// <summary>
    /// Base for the profile's setting types: one string value plus two flags, which start as null
    /// and false on a new instance.
    /// </summary>
    public class Attribute {
	    private String value;
	    /// <summary>
	    /// Reported by isOverrideable; stays false unless SetOverrideable(true) is called.
	    /// </summary>
	    private bool overrideable;
	    private bool critical;

	    public String GetValue() {
            return value;
        }

	    public void SetValue(String value)  {
		    this.value = value;
	    }

        public bool isOverrideable() {
            return overrideable;
        }

	    public void SetOverrideable(bool value) {
		    this.overrideable = value;
	    }

	    public bool isCritical() {
            return critical;
        }

        public void SetCritical(bool value){
		    this.critical = value;
	    }
    }

    /// <summary>
    /// These subclasses add nothing to Attribute. They only give each profile setting its own type,
    /// so the matching getters and setters take distinct types.
    /// </summary>
    public class KeyAlgo : Attribute {
    }

    public class KeySize : Attribute {
    }

    public class SubjectDN : Attribute {
    }

    public class SubjectAltName : Attribute {
    }

    public class Validity : Attribute {
    }

    public class ValidityUnit : Attribute {
    }
}
