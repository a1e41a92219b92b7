namespace renvaZa.Scanner.DTO;

/// <summary>
/// Type de code à scanner
/// </summary>
public enum VMScanType
{
    /// <summary>
    /// Unknown is 0, the value an unset Type field takes.
    /// </summary>
    Unknown = 0,
    Ticket = 1,
    Forfait = 2,
    Client = 3
}
