using System.Text.Json.Serialization;

namespace renvaZa.Scanner.DTO;

/// <summary>
/// The discriminator names go into the JSON as "$type", so a scan typed as VMShowScan comes back as
/// its subclass. Renaming a class changes the payload. Because the base is abstract, it cannot be
/// read without a known discriminator.
/// </summary>
[JsonDerivedType(typeof(VMShowScanTicket), nameof(VMShowScanTicket))]
[JsonDerivedType(typeof(VMShowScanLetIn), nameof(VMShowScanLetIn))]
public abstract class VMShowScan
{
    public VMShowScan()
    {
    }

    /// <summary>
    /// Identifiant de la scan
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Identifiant de la soirée sur laquelle les entrées/sorties seront/sont prise/s
    /// </summary>
    public string ShowID { get; set; }

    /// <summary>
    /// Code de la scan
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Compteur d'entrée actuel
    /// </summary>
    public int InCounter { get; set; }

    /// <summary>
    /// Compteur de sortie actuel
    /// </summary>
    public int OutCounter { get; set; }

    /// <summary>
    /// Validatité de la scan
    /// Les entrées/sorties peuvent être rapportées comme invalide
    /// </summary>
    public bool IsValid { get; set; }

    /// <summary>
    /// Raison pour laquelle l'entrée a était invalidée
    /// </summary>
    public string InvalidReason { get; set; }

    /// <summary>
    /// Date de création
    /// </summary>
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Date de modification
    /// </summary>
    public DateTime ModificationDate { get; set; }

    /// <summary>
    /// Activités
    /// </summary>
    public VMScanActivity[] Activity { get; set; }

    /// <summary>
    /// Vérifie si le billet est dans le parc
    /// </summary>
    /// <returns></returns>
    public bool IsIn()
    {
        // The last array element counts as the current state. A null or empty activity list means
        // not in.
        var lastActivity = Activity?.LastOrDefault();
        if (lastActivity == null) return false;

        return lastActivity.Direction == VMScanDirection.In;
    }
}

[JsonDerivedType(typeof(VMShowScanLetIn), nameof(VMShowScanLetIn))]
public class VMShowScanLetIn : VMShowScan
{
    public VMShowScanLetIn() : base()
    {
        
    }

    /// <summary>
    /// Section
    /// </summary>
    public string Section { get; set; }
}

public class VMShowScanSummaryDetail
{
    public string Section { get; set; }

    public int TotalScanned { get; set; }
    public int Total { get; set; }
}

public class VMShowScanSummary
{
    public VMShowScanSummaryDetail[] Detail { get; set; }
    public int TotalScanned { get; set; }
    public int Total { get; set; }
    /// <summary>
    /// Required: object initializers must set ShowId or the code does not compile.
    /// </summary>
    public required string ShowId { get; set; }
}

[JsonDerivedType(typeof(VMShowScanTicket), nameof(VMShowScanTicket))]
public class VMShowScanTicket : VMShowScan
{
    /// <summary>
    /// Rangé
    /// </summary>
    public string Row { get; set; }

    /// <summary>
    /// Siege
    /// </summary>
    public string Seat { get; set; }

    /// <summary>
    /// Section
    /// </summary>
    public string Section { get; set; }

    /// <summary>
    /// Level du seat
    /// </summary>
    public string SeatLevel { get; set; }

    /// <summary>
    /// Section du seat
    /// </summary>
    public string SeatSection { get; set; }

    /// <summary>
    /// Id externe du seat sur 432
    /// </summary>
    public string ExternalSeatId { get; set; }

    public string IdReservation { get; set; }

    public string IdPriceCategory { get; set; }
    public string PriceCategoryName { get; set; }
    public string PriceCategoryRestrictions { get; set; }

    public string IdContact { get; set; }

    public string CustomerName { get; set; }

    /// <summary>
    /// Returns null for anything that is not a ticket, including null.
    /// </summary>
    public static VMShowScanTicket Cast(VMShowScan scan)
    {
        if (scan is VMShowScanTicket)
            return scan as VMShowScanTicket;

        return null;
    }

    public static VMShowScanTicket[] Cast(VMShowScan[] showScans)
    {
        // Filters before casting, so the result holds no nulls. A null array throws.
        return showScans
            .Where(scan => scan is VMShowScanTicket)
            .Select(scan => Cast(scan))
            .ToArray();
    }

    /// <summary>
    /// Returns the same instance unchanged; anything else gives null.
    /// </summary>
    public static VMShowScan CastAsTicketOrLetIn(VMShowScan scan)
    {
        if (scan is VMShowScanTicket)
            return scan;

        if (scan is VMShowScanLetIn)
            return scan;

        return null;
    }

    public static VMShowScan[] CastAsTicketOrLetIn(VMShowScan[] showScans)
    {
        return showScans
            .Where(scan => scan is VMShowScanTicket || scan is VMShowScanLetIn)
            .Select(scan => CastAsTicketOrLetIn(scan))
            .ToArray();
    }

    public string ReservationNo { get; set; }
}
