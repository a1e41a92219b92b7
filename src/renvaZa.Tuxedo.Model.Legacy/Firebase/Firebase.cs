/*
 * Account-side models: a user with per-channel flags and a permission set, plus a scanner endpoint
 * description. Permissions and User hold data only; ScannerConfiguration.ApiUrl is the one
 * computed member.
 */
using System;
using System.Collections.Generic;

namespace renvaZa.Tuxedo.Model.Legacy.Firebase
{
    /// <summary>
    /// Every flag defaults to false, so a freshly built Permissions grants nothing until flags are
    /// set.
    /// </summary>
    public class Permissions
    {
        public bool CanAccessTools { get; set; }
        public bool CanAccessVitrineAPI { get; set; }
        public bool CanCancelReservation { get; set; }
        public bool CanChangeOtherPassword { get; set; }
        public bool CanChooseOutsideSeatAssociation { get; set; }
        public bool CanConfigureCms { get; set; }
        public bool CanConfigureSystem { get; set; }
        public bool CanConsultReservations { get; set; }
        public bool CanCreateBucket { get; set; }
        public bool CanCreatePromo { get; set; }
        public bool CanCreateShow { get; set; }
        public bool CanManageShow { get; set; }
        public bool CanPrintUnpaid { get; set; }
        public bool CanReprintTickets { get; set; }
        public bool CanSale { get; set; }
        public bool CanSeeCrm { get; set; }
        public bool CanSeeReports { get; set; }
        public bool CanSeeReportsSending { get; set; }
        public bool CanSeeStardish { get; set; }
        public bool CanSeeTiles { get; set; }
        public bool CanSendScans { get; set; }
        public bool CanViewOtherCashz { get; set; }
        public bool CanScan { get; set; }
    }

    public class ScannerConfiguration
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public string Version { get; set; }

        public bool FilterByChannel { get; set; }

        /// <summary>
        /// Recomputed on every read, it ensures exactly one slash before api/: Url host gives
        /// host/api/, and host/ also gives host/api/. A null Url makes EndsWith throw.
        /// </summary>
        public string ApiUrl => (Url.EndsWith("/") ? Url : Url + "/") + "api/";
    }

    public class User
    {
        public int IdApiProducer { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so reading Channels on a new User yields no null unless a
        /// caller assigns one; string keys map to a bool flag.
        /// </summary>
        public IDictionary<string, bool> Channels { get; set; } = new Dictionary<string, bool>();

        // Clef Id au lieu d'objet
        public string DefaultChannel { get; set; }

        public bool Deleted { get; set; }

        public string DeletedOn { get; set; }

        /// <summary>
        /// FirstName, Id and Uid have private setters that the class never uses, so outside code
        /// cannot set them, and filling them from input needs a serializer set up to use non-public
        /// setters.
        /// </summary>
        public string FirstName { get; private set; }

        public string LastName { get; set; }

        public string Id { get; private set; }

        public string LinkedProducer { get; set; }

        public string Uid { get; private set; }

        public string UserName { get; set; }
        public string UserGroup { get; set; }

        /// <summary>
        /// Unlike Channels this has no initializer, so it is null unless assigned and permission
        /// checks must handle its absence.
        /// </summary>
        public Permissions Permissions { get; set; }

    }
}
