namespace ELSA.Entities.Helper.Tiere
{
    /// <summary>
    /// The tier helper.
    /// </summary>
    public class TierHelper
    {
        /// <summary>
        /// Gets or sets the name of the tier.
        /// </summary>
        /// <value>
        /// The name of the tier.
        /// </value>
        public string TierName { get; set; }

        /// <summary>
        /// Gets or sets the tier anzahl.
        /// </summary>
        /// <value>
        /// The tier anzahl.
        /// </value>
        public string TierAnzahl { get; set; }
    }
}
