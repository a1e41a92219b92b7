namespace renvaZa.Scanner.DTO.Requests.ScanList;

/// <summary>
/// When a value is not sent, PageSize falls back to 10 items, PageNumber to 0 and OnlyValid to
/// false.
/// </summary>
public class SearchRequest
{
    /// <summary>
    /// Id des shows à traiter
    /// </summary>
    public string[] ShowIds { get; set; }

    /// <summary>
    /// Chaine de caractères servant au filtrage
    /// </summary>
    public string SearchString { get; set; }

    /// <summary>
    /// N'afficher que les tickets qui sont valides
    /// </summary>
    public bool OnlyValid { get; set; } = false;
    
    /// <summary>
    /// Nombre d'éléments par page
    /// </summary>
    public int PageSize { get; set; } = 10;

    /// <summary>
    /// La page à retourner
    /// </summary>
    public int PageNumber { get; set; }
}
