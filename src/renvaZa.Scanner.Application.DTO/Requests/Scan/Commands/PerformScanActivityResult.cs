namespace renvaZa.Scanner.DTO.Requests.Scan;

/// <summary>
/// Every reason is nullable, so a reason left null is distinct from one set to false. Nothing here
/// stops several reasons from being set together.
/// </summary>
public class PerformScanActivityResultReasons
{
    /// <summary>
    /// Le code est introuvable
    /// </summary>
    public bool? ScanNotFound { get; set; }
    /// <summary>
    /// Essaie de faire une entrée et le ticket est déjà à l'intérieur
    /// </summary>
    public bool? AlreadyIn { get; set; }

    /// <summary>
    /// Essaie de faire une sortie et le ticket est déjà à l'extérieur
    /// </summary>
    public bool? AlreadyOut { get; set; }

    /// <summary>
    /// Le scan est invalide
    /// </summary>
    public bool? TicketIsInvalid { get; set; }

    /// <summary>
    /// Le code est dans la mauvaise section
    /// </summary>
    /// <value></value>
    public bool? WrongSection { get; set; }

    /// <summary>
    /// Le code a des restrictions
    /// </summary>
    public bool? HasRestrictions { get; set; }
}

/// <summary>
/// Reasons is init-only: it can be set only when the result is created and cannot be replaced
/// afterwards.
/// </summary>
public class PerformScanActivityResult
{
    /// <summary>
    /// Code valide?
    /// </summary>
    public bool Valid { get; set; }

    /// <summary>
    /// Le code traité
    /// </summary>
    public VMShowScan Scan { get; set; }

    /// <summary>
    /// La raison pour laquelle le code n'est pas valide
    /// </summary>
    public PerformScanActivityResultReasons Reasons { get; init; }
}
