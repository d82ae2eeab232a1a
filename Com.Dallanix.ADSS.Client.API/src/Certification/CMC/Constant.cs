/*
 * Holds mode and operation names as mutable static strings; CmcEnrollmentResponse compares an
 * upper-cased request mode against SIMPLE_MODE and FULL_MODE.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Certification.CMC
{
    public class Constant
    {
        //Operation Mode
        public static String SIMPLE_MODE = "SIMPLE";
        public static String FULL_MODE = "FULL";
        //Operations
        public static String SIMPLE_ENROLLMENT_REQUEST = "SIMPLE_ENROLLMENT";
        public static String FULL_ENROLLMENT_REQUEST = "FULL_ENROLLMENT";
        public static String FULL_REVOKE_REQUEST = "FULL_REVOKE";
    }
}
