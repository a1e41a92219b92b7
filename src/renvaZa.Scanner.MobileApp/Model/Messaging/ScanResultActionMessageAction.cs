/*
 * Enumerates actions a scan result message can carry; several names match the IScanService in, out
 * and create-let-in calls.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using renvaZa.Scanner.DTO;

namespace renvaZa.Scanner.MobileApp.Model.Messaging
{
    public enum ScanResultActionMessageAction
    {
        CreateLetIn,
        GoBackToScanning,
        LetIn,
        LetInBypassingValidity,
        LetOut,
        PerformScanActivityBypassingSection
    }
}
