namespace renvaZa.Scanner.DTO;

/// <summary>
/// Result that carries only a return message for an account request.
/// </summary>
public class VMAccountGetResult
{
    /// <summary>
    /// Message de retour
    /// </summary>
    public string Message { get; set; }
}
