/*
 * Carries the show ids whose sections the request asks for.
 */
namespace renvaZa.Scanner.DTO.Requests.Show;

public class GetSectionForShowsRequest
{
    public string[] ShowIds { get; set; }
}
