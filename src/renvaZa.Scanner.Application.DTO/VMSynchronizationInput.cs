namespace renvaZa.Scanner.DTO;

/// <summary>
/// Data for one show sent for synchronization, together with its tickets. Unlike VMShow, NonStrict
/// and ModeTable are strings here, not booleans, so they must be converted when copied between the
/// two.
/// </summary>
public class VMSynchronizationInput
{
    /// <summary>
    /// Le constructeur
    /// </summary>
    public VMSynchronizationInput()
    {
        // Tickets starts as an empty list, so callers can add to it without a null check. The
        // public setter can still replace it with null.
        Tickets = new List<VMSynchronizationInputScanTicket>();
    }

    /// <summary>
    /// L'identifiant du show
    /// </summary>
    /// <value></value>
    public string ShowId { get; set; }

    /// <summary>
    /// Nom du show
    /// </summary>
    /// <value></value>
    public string Name { get; set; }

    /// <summary>
    /// Date du show
    /// </summary>
    /// <value></value>
    public DateTime Date { get; set; }

    /// <summary>
    /// Soirée non stricte
    /// </summary>
    /// <value></value>
    public string NonStrict { get; set; }
    /// <summary>
    /// Show en mode tables
    /// </summary>
    /// <value></value>
    public string ModeTable { get; set; }
    /// <summary>
    /// La liste des clients est la liste des clients à présenter à la personne reçevant le clients
    /// </summary>
    public bool ListIsClientList { get; set; }

    /// <summary>
    /// Capacité pour la soirée
    /// </summary>
    /// <value></value>
    public int Capacity { get; set; }

    /// <summary>
    /// Les canaux de distribution sur lesquels on applique la restriction
    /// </summary>
    public string[] ChannelIds { get; set; }

    /// <summary>
    /// Les scans reliés à cette soirée
    /// </summary>
    /// <value></value>
    public IList<VMSynchronizationInputScanTicket> Tickets { get; set; }
}

/// <summary>
/// Représente une scan
/// </summary>
public abstract class VMSynchronizationInputScan
{
    /// <summary>
    /// Type de code à scanner
    /// </summary>
    /// <value></value>
    public VMScanType Type { get; set; }

    /// <summary>
    /// Si le code est valide ou pas
    /// </summary>
    /// <value></value>
    public bool IsValid { get; set; }

    /// <summary>
    /// Raison si le code est invalid
    /// </summary>
    /// <value></value>
    public string InvalidReason { get; set; }
}

/// <summary>
/// One scannable ticket of a show, with seat, section, customer and price category details.
/// </summary>
public class VMSynchronizationInputScanTicket : VMSynchronizationInputScan
{
    /// <summary>
    /// Code de réservation
    /// </summary>
    /// <value></value>
    public string ReservationNo { get; set; }

    /// <summary>
    /// Id de réservation
    /// </summary>
    /// <value></value>
    public string IdReservation { get; set; }

    /// <summary>
    /// Id de contact
    /// </summary>
    /// <value></value>
    public string IdContact { get; set; }

    /// <summary>
    /// Numéro de section
    /// </summary>
    /// <value></value>
    public int SectionNo { get; set; }

    /// <summary>
    /// Numéro de seat
    /// </summary>
    /// <value></value>
    public int SeatNo { get; set; }

    /// <summary>
    /// Nom affiché du siège
    /// </summary>
    /// <value></value>
    public string SeatName { get; set; }

    /// <summary>
    /// Level du seat
    /// </summary>
    /// <value></value>
    public string SeatLevel { get; set; }

    /// <summary>
    /// Section du seat
    /// </summary>
    /// <value></value>
    public string SeatSection { get; set; }

    /// <summary>
    /// Nom de la section
    /// </summary>
    /// <value></value>
    public string Section { get; set; }

    /// <summary>
    /// Numéro de flag
    /// </summary>
    /// <value></value>
    public string Flag { get; set; }

    /// <summary>
    /// Row du seat
    /// </summary>
    /// <value></value>
    public string Row { get; set; }

    /// <summary>
    /// Nom du client
    /// </summary>
    /// <value></value>
    public string CustomerName { get; set; }

    /// <summary>
    /// Numéro de client
    /// </summary>
    /// <value></value>
    public string CustomerNumber { get; set; }

    /// <summary>
    /// Code généré pour le client
    /// </summary>
    /// <value></value>
    public string GeneratedCode { get; set; }

    public string ExternalSeatId { get; set; }

    /// <summary>
    /// Id de catégorie
    /// </summary>
    /// <value></value>
    public string IdCategory { get; set; }

    /// <summary>
    /// Nom de la catégorie
    /// </summary>
    /// <value></value>
    public string PriceCategoryName { get; set; }
    /// <summary>
    /// Restrictions are kept as one string, not as a parsed list.
    /// </summary>
    public string PriceCategoryRestrictions { get; set; }

    /// <summary>
    /// Permet de créer le code en concaténant le prefix + le numéro de client
    /// </summary>
    /// <param name="prefix">Le prefix</param>
    /// <returns></returns>
    public string GenerateCustomerCode(string prefix)
    {
        // With no customer number there is no code: null is returned instead of the prefix alone,
        // even when a prefix is given.
        if (string.IsNullOrEmpty(CustomerNumber))
            return null;

        // A null prefix yields the bare customer number. For example, prefix "C" and number "42"
        // give "C42".
        return $"{prefix}{CustomerNumber}";
    }
}
