namespace renvaZa.Scanner.DTO.Requests.JwtAccount;

/// <summary>
/// La requête de réponse
/// </summary>
public class LoginResponse
{
    /// <summary>
    /// Contient le token du propriétaire
    /// </summary>
    public string IdToken { get; set; }

    /// <summary>
    /// Token de rafraîchissement
    /// </summary>
    public string RefreshToken { get; set; }

    /// <summary>
    /// Date d'expiration du token
    /// </summary>
    public string ExpiresIn { get; set; }

    /// <summary>
    ///  Un compte nouvellement créé qui n'a pas encore la signature d'un email
    /// </summary>
    public bool IsNewUser { get; set; }
}
