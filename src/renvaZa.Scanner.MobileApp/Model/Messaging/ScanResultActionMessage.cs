/*
 * Bundles an action choice with a PerformScanActivityResult and the scanned code it applies to;
 * the result and code pass ArgumentUtility checks while the action is stored as given.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO.Requests.Scan;

namespace renvaZa.Scanner.MobileApp.Model.Messaging
{
    public class ScanResultActionMessage
    {
        public ScanResultActionMessage(ScanResultActionMessageAction action, PerformScanActivityResult performScanActivityResult, string scannedCode)
        {
            Action = action;
            PerformScanActivityResult = ArgumentUtility.NotNull<PerformScanActivityResult>(performScanActivityResult, nameof(performScanActivityResult));
            // Unlike CodeScannedMessage, the code keeps its given case.
            ScannedCode = ArgumentUtility.NotNullOrWhiteSpace(scannedCode, nameof(scannedCode));
        }

        public ScanResultActionMessageAction Action { get; }

        public PerformScanActivityResult PerformScanActivityResult { get; }

        public string ScannedCode { get; }
    }
}
