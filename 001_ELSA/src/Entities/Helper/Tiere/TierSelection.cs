namespace ELSA.Entities.Helper.Tiere
{
    /// <summary>
    /// One animal entry while it is edited: the kind, the count and its one-based position.
    /// </summary>
    public class TierSelection
    {
        public TierSelection()
        {
        }

        public TierSelection(int id)
        {
            this.id = id;
        }

        public ResourceTiere Tierart { get; set; }

        public string Anzahl { get; set; }

        public int id { get; set; }
    }
}
