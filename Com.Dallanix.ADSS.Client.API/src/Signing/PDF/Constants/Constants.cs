using System;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants
{
    /// <summary>
    /// Field keys, settings tag and attribute names, option codes and permission names shared by
    /// the PDF signing code. These are mutable static fields, so any assignment changes them for
    /// every caller.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Field names used as keys in SigAppearanceFields; COMPANY_LOGO and HAND_SIGNATURE mark
        /// fields whose Value is image data rather than text.
        /// </summary>
        public static String SIGNED_BY = "SIGNED_BY";
        public static String SIGNING_REASON = "SIGNING_REASON";
        public static String SIGNING_LOCATION = "SIGNING_LOCATION";
        public static String CONTACT_INFO = "CONTACT_INFO";
        public static String SIGNING_DATE = "SIGNING_DATE";
        public static String COMPANY_LOGO = "COMPANY_LOGO";
        public static String HAND_SIGNATURE = "HAND_SIGNATURE";

        /// <summary>
        /// Element and attribute names for the appearance settings; they are case-sensitive and
        /// must match the settings data exactly.
        /// </summary>
        public static String SIGNATURE_APPEARANCE_SETTINGS = "SignatureAppearanceSettings";
        public static String SIGNATURE_APPERANCE = "SignatureAppearance";
        public static String PREVIEW = "Preview";
        public static String FIELDS = "Fields";
        public static String FIELD = "Field";
        public static String BORDER = "Border";
        public static String SIGNATURE_APPEARANCE_BORDER = "showBorder";

        public static String HEIGHT = "height";
        public static String WIDTH = "width";
        public static String X = "x";
        public static String Y = "y";

        public static String R = "R";
        public static String G = "G";
        public static String B = "B";

        public static String COLOR = "Color";
        public static String NAME = "name";
        public static String SHOW_LABEL = "showLabel";
        public static String LABEL_NAME = "labelName";
        public static String FIELD_BORDER = "border";
        public static String VALUE = "Value";

        public static String FONT = "Font";
        public static String FONT_SIZE = "size";

        public static String POSITION = "Position";
        public static String BORDER_POSITION = "BorderPosition";

        public static String IMAGE_NAME = "ImageName";

        /// <summary>
        /// Position codes from 1 to 5; zero is not a valid position.
        /// </summary>
        public static int TOP_LEFT = 1;
        public static int TOP_RIGHT = 2;
        public static int CENTER = 3;
        public static int BOTTOM_LEFT = 4;
        public static int BOTTOM_RIGHT = 5;

        /// <summary>
        /// Certification levels from 1 to 3.
        /// </summary>
        public static int CERTIFIED_NO_CHANGES_ALLOWED = 1;
        public static int CERTIFIED_FORM_FILLING = 2;
        public static int CERTIFIED_FORM_FILLING_AND_ANNOTATIONS = 3;

        public static String SHA1 = "SHA1";
        public static String SHA256 = "SHA256";
        public static String SHA384 = "SHA384";
        public static String SHA512 = "SHA512";
        
        public static String ENVELOPING = "ENVELOPING";
        public static String ENVELOPED = "ENVELOPED";
        public static String DETACHED = "DETACHED";

        /// <summary>
        /// Permission names; each one that is granted corresponds to one allowed operation on the
        /// protected document.
        /// </summary>
        public static String ALLOW_PRINTING = "PRINTING"; /** Operation to allow printing the document */
        public static String ALLOW_DEGRADED_PRINTING = "DEGRADED_PRINTING"; /** Operation to allow printing the document at a degraded level */
        public static String ALLOW_MODIFY_CONTENTS = "MODIFY_CONTENTS"; /** Operation to allow to modify the contents of the document */
        public static String ALLOW_ASSEMBLY = "ASSEMBLY"; /** Allow general document assembly */
        public static String ALLOW_COPY = "COPY"; /** Operation to allow to copy or otherwise extract text and graphics from the document */
        public static String ALLOW_SCREENREADERS = "SCREENREADERS"; /** Operation to allow to extract text and graphics (in support of accessibility to users with disabilities or for other purposes) */
        public static String ALLOW_MODIFY_ANNOTATIONS = "MODIFY_ANNOTATIONS"; /** Operation to allow the addition or modification of annotations or form fields */
        public static String ALLOW_FILL_IN = "FILL_IN"; /** Operation to allow a form fill-in action to be performed */
        public static String ALLOW_READ_ONLY = "READ_ONLY";
    }
}
