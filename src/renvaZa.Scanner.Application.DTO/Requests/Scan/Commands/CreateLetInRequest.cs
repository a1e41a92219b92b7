/*
 * Input for creating a VMShowScanLetIn: show id, scanned code, scanner name and section.
 */
namespace renvaZa.Scanner.DTO.Requests.Scan
{
    public class CreateLetInRequest
    {
        public string ShowId { get; set; }
        public string ScanCode { get; set; }
        public string ScannerName { get; set; }
        public string Section { get; set; }
    }
}
