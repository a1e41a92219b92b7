namespace renvaZa.Scanner.DTO;

/// <summary>
/// Direction d'une scan
/// </summary>
public enum VMScanDirection
{
    /// <summary>
    /// Unknown is 0, the value an unset direction field takes.
    /// </summary>
    Unknown = 0,
    In = 1,
    Out = 2,
    Check = 3
}
