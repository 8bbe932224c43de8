namespace Soldevik
{
    /// <summary>
    /// The numbers are explicit so each member keeps a fixed code whatever the declaration order.
    /// Add new codes with fresh values rather than renumbering existing ones.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// Zero is also default(ResponseCode), so a field that was never set reads as SUCCESS.
        /// </summary>
        SUCCESS = 0,
        INVALID_ACCESS_CODE = 1,
        BAD_EMAIL_ID = 2,
        // element not found in database
        NOT_FOUND = 3,
        // audio limit exceeded
        AUDIO_LIMIT_EXCEEDED = 4,
        // subscription paused, downgrade required
        SUBSCRIPTION_PAUSED = 5,
        // storage limit exceeded
        STORAGE_LIMIT_EXCEEDED = 6,
        /// <summary>
        /// Code 7 is followed by 8; do not reuse either value for another meaning.
        /// </summary>
        BLACKLISTED_DOMAIN = 7,
        // user account has been terminated
        ACCOUNT_TERMINATED = 8,
        // link already exists in database
        LINK_ALREADY_EXISTS = 9,
        // text to be converted to audio is empty or is zero length
        INVALID_TEXT = 10,
        // user is making too many request per minute
        TOO_MANY_CALLS = 11,
        // Audio render faild
        RENDER_FAILED = 12,
        // Another request is already in progress
        ANOTHER_REQUEST_IN_QUEUE = 13,
        // Import limit exceeded
        IMPORT_LIMIT_EXCEEDED = 14,
        // Transcribe limit exceeded
        TRANSCRIBE_LIMIT_EXCEEDED = 15,
        // audio paragraph not found
        NO_AUDIO_PARA_FOUND = 16,
        // upgrade required to use this service
        UPGRADE_REQUIRED = 17,
        /// <summary>
        /// Codes 18 to 20 carry no comment; their numbers still must stay as they are.
        /// </summary>
        ACCESS_DENIED = 18,
        DELETED = 19,
        MOVED_TO_TRASH = 20,
        // generic failure
        FAILURE = 21,
        // requested version not supported
        VERSION_NOT_SUPPORTED = 22,
        // project not found
        PROJECT_NOT_FOUND = 23,
        UID_NOT_VALIDATED = 24,
        // take control of account
        TAKE_CONTROL = 25,
        // sso login not enabled for your account
        SSO_NOT_ENABLED = 26,
        // invalid coupon
        INVALID_COUPON_CODE = 27,
        // invalid coupon
        INVALID_COUPON_EXPIRED = 28,
        // invalid coupon
        INVALID_COUPON_SEATS = 29,
        // invalid coupon
        INVALID_COUPON_YEARLY = 30,
        // invalid tax vat
        INVALID_TAX_VALUE = 31,
        //If voice Id is invalid or not present
        VOICE_NOT_FOUND = 32,
        /// <summary>
        /// Value 33 sits between VOICE_NOT_FOUND and the project translation codes; keep the
        /// sequence unbroken.
        /// </summary>
        TIME_LIMIT_EXCEEDED = 33,
        // Project Translation to one specific language voice over character limit exceed
        PROJECT_TRANSLATION_LIMIT_EXCEEDED = 34,
        // Project Translation to one specific language characters exhausted
        PROJECT_TRANSLATION_CHARACTERS_EXHAUSTED = 35,
        // Project Translation to one specific language validity expired
        PROJECT_TRANSLATION_VALIDITY_EXPIRED = 36,
        // Error in sending email 
        EMAIL_ERROR = 37
    }
}
