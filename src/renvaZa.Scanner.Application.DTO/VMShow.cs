namespace renvaZa.Scanner.DTO;

/// <summary>
/// Représente un show
/// </summary>
public class VMShow
{
    /// <summary>
    /// Créé un nouveau VMShow
    /// </summary>
    public VMShow() { }

    /// <summary>
    /// Identifiant
    /// </summary>
    /// <value></value>
    public string Id { get; set; }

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
    /// Mois, abbrégé.
    /// </summary>
    /// <value></value>
    public string Month { get => Date.ToString("MMM"); }

    /// <summary>
    /// Tickets non stricts?
    /// </summary>
    public bool NonStrict { get; set; }
    /// <summary>
    /// Show en mode tables
    /// </summary>
    public bool ModeTable { get; set; }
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
    /// Id externe
    /// </summary>
    /// <value></value>
    public string ExternalId { get; set; }
}
