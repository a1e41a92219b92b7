/*
 * Carries the show ids for a lookup by id, as its only field.
 */
namespace renvaZa.Scanner.DTO.Requests.Show;

public class GetByIdsRequest
{
    public string[] ShowIds { get; set; }
}
