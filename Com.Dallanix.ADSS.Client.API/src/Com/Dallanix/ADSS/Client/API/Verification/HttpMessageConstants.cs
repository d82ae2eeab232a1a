/*
 * String keys that CertificateValidationRequest.GenerateHTTP puts into the header table of a
 * multipart request when the request goes out as HTTP parts instead of XML. The identifier keys
 * carry the originator, request id, profile and verification time. The RETURN_ keys are added with
 * the value "TRUE" to ask for a field in the response. All members are static, so reading them
 * needs no instance.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    class HttpMessageConstants
    {
        public HttpMessageConstants()
        {
        }


        public static String REQUEST_ID = "REQUEST_ID";

        public static String ORIGINATOR_ID = "ORIGINATOR_ID";

        public static String VERIFICATION_PROFILE = "VERIFICATION_PROFILE";

        public static String USE_VERIFICATION_TIME = "USE_VERIFICATION_TIME";

        public static String RETURN_VERIFICATION_TIME_INFO = "RETURN_VERIFICATION_TIME_INFO";

        public static String RETURN_SIGNING_TIME_INFO = "RETURN_SIGNING_TIME_INFO";

        public static String RETURN_SIGNER_IDENTITY = "RETURN_SIGNER_IDENTITY";

        public static String RETURN_UPDATED_SIGNATURE = "RETURN_UPDATED_SIGNATURE";

        public static String RETURN_TIMESTAMPED_SIGNATURE = "RETURN_TIMESTAMPED_SIGNATURE";

        public static String RETURN_VALID_FROM = "RETURN_VALID_FROM";

        public static String RETURN_VALID_TO = "RETURN_VALID_TO";

        public static String RETURN_SERIAL_NUMBER = "RETURN_SERIAL_NUMBER";

        public static String RETURN_CRL_NUMBER = "RETURN_CRL_NUMBER";

        public static String RETURN_ISSUER_NAME = "RETURN_ISSUER_NAME";

        public static String RETURN_SIGNATURE_TYPE = "RETURN_SIGNATURE_TYPE";

        /// <summary>
        /// The key text is RETURN_TIMESTAMP_TIME rather than the field name, so code that compares
        /// raw strings has to use that value.
        /// </summary>
        public static String RETURN_TSA_TIME = "RETURN_TIMESTAMP_TIME";

        public static String RETURN_TSA_HASH_ALGORITHM = "RETURN_TSA_HASH_ALGORITHM";

        public static String RETURN_TSA_NAME = "RETURN_TSA_NAME";

        public static String CONTENT_TYPE = "Content-Type";

        public static String OVERALL_ASSERTION_STATUS = "OVERALL_ASSERTION_STATUS";

        public static String FAILURE_REASON = "FAILURE_REASON";

    }
}
