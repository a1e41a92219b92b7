namespace renvaZa.Scanner.DTO
{
    /// <summary>
    /// Represente les options de filtrage par défaut d'une liste paginée
    /// </summary>
    public class VMFilterOption
    {
        /// <summary>
        /// There is no parameterless constructor, so every instance must receive its filter, order
        /// and sort, and any of them may be null.
        /// </summary>
        public VMFilterOption(string filter, string order, string sort)
        {
            CurrentFilter = filter;
            CurrentOrder = order;
            CurrentSort = sort;
        }

        /// <summary>
        /// Filtre par défaut
        /// </summary>
        public string CurrentFilter { set; get; }
        /// <summary>
        /// Ordre par défaut
        /// </summary>
        public string CurrentOrder { set; get; }

        /// <summary>
        /// Tri par défaut
        /// </summary>
        public string CurrentSort { set; get; }
    }
}
