namespace renvaZa.Scanner.DTO;

/// <summary>
/// A section as a pair of an identifier and a name.
/// </summary>
public class VMSection
{
    public VMSection()
    {
    }

    /// <summary>
    /// Identifiant
    /// </summary>
    /// <value></value>
    public string Id { get; set; }

    /// <summary>
    /// Nom de la section
    /// </summary>
    /// <value></value>
    public string Name { get; set; }
}
