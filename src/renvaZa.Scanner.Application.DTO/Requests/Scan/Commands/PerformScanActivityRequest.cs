namespace renvaZa.Scanner.DTO.Requests.Scan
{
    /// <summary>
    /// Scan request that can target several shows at once through ShowIds. An unset Direction takes
    /// Unknown (0).
    /// </summary>
    public class PerformScanActivityRequest
    {
        /// <summary>
        /// Id du show
        /// </summary>
        public string[] ShowIds { get; set; }

        /// <summary>
        /// Le contenu du code
        /// </summary>
        public string ScanHashCode { get; set; }

        /// <summary>
        /// La direction de la scan
        /// </summary>
        public VMScanDirection Direction { get; set; }

        /// <summary>
        /// Le nom du scanner
        /// </summary>
        public string ScannerName { get; set; }

        /// <summary>
        /// Section
        /// </summary>
        public string Section { get; set; }

        /// <summary>
        /// Ignore la validité.
        /// </summary>
        public bool? BypassValidity { get; set; }
    }
}
