/*
 * Summarizes scans for one show: two totals and, per ticket, row, seat and in/out counts.
 */
namespace renvaZa.Scanner.DTO;

public class VMScanReport
{
    public string ShowId { get; set; }
    public long ScannedCount { get; set; }
    public long ScanCount { get; set; }
    /// <summary>
    /// Nothing here initializes this list, so it is null until assigned.
    /// </summary>
    public List<VMScanReportTicket> Tickets { get; set; }
}

public class VMScanReportTicket
{
    public string Row { get; set; }
    public string Seat { get; set; }
    public int InScan { get; set; }
    public int OutScan { get; set; }
}
