/*
 * Constants for scratchcard voucher activation. They cover the handler URL templates, the exact
 * response strings the handler returns, and the lookup keys for the activation dialog's display
 * text.
 */
using System;

namespace PRITEDEX.Freedom.Desktop.UI.Constants
{
    public static class ScratchcardConstants
    {
        public static class ScratchcardUrl
        {
            /// <summary>
            /// Each per-environment template has a {0} placeholder for string.Format, which fills
            /// the data query parameter.
            /// </summary>
            private const string Debug = "http://localhost:49650/ScratchcardHandler.ashx?data={0}";
            private const string Development = "http://dev.vouchers.example:49650/ScratchcardHandler.ashx?data={0}";
            private const string Testing = "http://test.vouchers.example:49650/ScratchcardHandler.ashx?data={0}";
            private const string Production = "http://vouchers.example:49650/ScratchcardHandler.ashx?data={0}";

            /// <summary>
            /// Returns the Production template in every case. Pointing at another environment means
            /// changing this getter.
            /// </summary>
            public static string Get
            {
                get
                {
                    return Production;
                }
            }


        }

        public static class ResponseKeys
        {
            /// <summary>
            /// These are literal response texts. Matching one needs the exact string, including its
            /// "Success:" or "Error:" prefix.
            /// </summary>
            public const string Success = "Success: Active";
            public const string NotActive = "Error: Not active";
            public const string UserNotFound = "Error: User not found";
            public const string NoDataProvided = "Error: No data";
            public const string ServerNotFound = "Error: Server not found";
            public const string VoucherNotFound = "Error: Voucher not found";
            public const string SubscriptionsNotFound = "Error: No subscriptions";
            public const string ServerError = "Error: Server error";
        }

        public static class VocabKeys
        {
            /// <summary>
            /// Lookup keys for display text, all prefixed with "Scratchcards.".
            /// </summary>
            public const string CaptionText = "Scratchcards.CaptionText";
            public const string WelcomeText = "Scratchcards.WelcomeLabelText";
            public const string CancelText = "Scratchcards.CancelButtonText";
            public const string ActivateText = "Scratchcards.ActivateButtonText";
            /// <summary>
            /// Takes a value through string.Format. For example, formatting with 2 gives
            /// "Scratchcards.Progress2Text".
            /// </summary>
            public const string ProgressFormat = "Scratchcards.Progress{0}Text";

            /// <summary>
            /// The Response keys mirror the ResponseKeys outcomes. ResponseUnknown has no matching
            /// entry among ResponseKeys.
            /// </summary>
            public const string ResponseSuccess = "Scratchcards.ActivationSuccess";
            public const string ResponseInactive = "Scratchcards.ActivationFailedActive";
            public const string ResponseVoucher = "Scratchcards.ActivationFailedVoucher";
            public const string ResponseUser = "Scratchcards.ActivationFailedUser";
            public const string ResponseSubscriptions = "Scratchcards.ActivationFailedSubscriptions";
            public const string ResponseData = "Scratchcards.ActivationFailedNoData";
            public const string ResponseServer = "Scratchcards.ActivationFailedServer";
            public const string ResponseUnknown = "Scratchcards.ActivationFailedUnknown";
            public const string SuccessCaptionText = "Scratchcards.ActivationSuccessCaption";
            public const string FailureCaptionText = "Scratchcards.ActivationFailureCaption";
        }
    }
}
