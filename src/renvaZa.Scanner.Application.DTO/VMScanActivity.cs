namespace renvaZa.Scanner.DTO
{
    public class VMScanActivity
    {
        /// <summary>
        /// Parameterless constructor, so the object can be created empty and filled property by
        /// property.
        /// </summary>
        public VMScanActivity() { }

        /// <summary>
        /// Values are stored as given. No time zone conversion or check on the comment happens
        /// here.
        /// </summary>
        public VMScanActivity(DateTime date, VMScanDirection direction, string location, string comment, bool validityBypassed)
        {
            Date = date;
            Direction = direction;
            Location = location;
            Comment = comment;
            ValidityBypassed = validityBypassed;
        }

        /// <summary>
        /// Date d'entrée/sortie
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Direction le la scan (Entrée/Sortie)
        /// </summary>
        public VMScanDirection Direction { get; set; }

        /// <summary>
        /// Point de vente
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Commentaire facultatif
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// La validité a-t-elle été ignorée lors de la validation?
        /// </summary>
        public bool ValidityBypassed { get; set; }
    }
}
