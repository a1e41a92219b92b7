/*
 * Carries a scanned code, checked by ArgumentUtility.NotNullOrWhiteSpace and upper-cased, so
 * "ab12" becomes "AB12".
 */
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.Model.Messaging
{
    public class CodeScannedMessage
    {
        public CodeScannedMessage(string code)
        {            
            Code = ArgumentUtility.NotNullOrWhiteSpace(code, nameof(code)).ToUpper();
        }

        public string Code { get; }
    }
}
