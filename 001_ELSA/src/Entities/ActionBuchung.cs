/*
 * Maps the buchung table, the booking row that each action table joins through its bu column. The
 * second constructor starts a new booking for a named activity, in TMP status, with today's date
 * and time and the current client. UpdateDauer turns Beginn and the unstored Ende into Dauer, and
 * DateGroup builds a month-and-year heading from Datum.
 */
using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using ELSA.Utils;

namespace ELSA.Entities
{
    [Table("buchung")]
    public class ActionBuchung : IEntity
    {
        /// <summary>
        /// ctor.
        /// </summary>
        public ActionBuchung()
        {
        }

        /// <summary>
        /// ctor.
        /// </summary>
        public ActionBuchung(string taetigkeit)
        {
            // TMP and NEU are the only statuses for which IsReadonly is false.
            Status = "TMP";
            Taetigkeit = taetigkeit;

            // Now is read once so that the date and the start time come from the same moment.
            DateTime now = DateTime.Now;
            Datum = now.ToString(App.DateFormat);
            Beginn = now.ToString("HH:mm");

            Flaeche = "100";

            Mandant = (Xamarin.Forms.Application.Current as App).MandantName;
        }

        /// <summary>
        /// Nothing happens unless both times are set. For example, Beginn "08:30" and Ende "10:15"
        /// give 1.75 hours. The number is turned into text with the current culture, so the decimal
        /// separator can be a comma, and an Ende earlier than Beginn gives a negative value.
        /// </summary>
        public void UpdateDauer()
        {
            if (!String.IsNullOrEmpty(Beginn) && !String.IsNullOrEmpty(Ende))
            {
                TimeSpan start = TimeSpan.Parse(Beginn);
                TimeSpan end = TimeSpan.Parse(Ende);

                TimeSpan dauer = end - start;
                Dauer=dauer.TotalHours+"";
            }
        }

        [PrimaryKey, AutoIncrement, Column("bu")]
        public int BuchungID { get; set; }

        /// <summary>
        /// Id serves as an deprecated field for backwards compatibility
        /// </summary>
        public int ID { get { return BuchungID; } }

        [Column("datum")]
        public string Datum { get; set; }

        [Column("status")]
        public string Status { get; set; }

        [Column("beginn")]
        public string Beginn { get; set; }

        /// <summary>
        /// Ende is never stored and only feeds UpdateDauer, so after a reload only Beginn and Dauer
        /// are left.
        /// </summary>
        [Ignore]
        public string Ende { get; set; }

        [Column("dauer")]
        public string Dauer { get; set; }

        [Column("taetigkeit")]
        public string Taetigkeit { get; set; }

        [Column("schlag")]
        public string Schlag { get; set; }

        [Column("groesse")]
        public string Groesse { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("budate")]
        public string Buchungsdatum { get; set; }

        [Column("tflaeche")]
        public string Flaeche { get; set; }

        [Column("mandant")]
        public string Mandant { get; set; }

        [Column("bbch")]
        public string BBCH { get; set; }

        [Column("Bu_elsa")]
        public string Bu_ELSA { get; set; }

        [Column("bu_bem")]
        public string Buchungsbemerkung { get; set; }

        [Column("taet_bem")]
        public string TaetBemerkung { get; set; }

        [Column("taet_bem2")]
        public string TaetBemerkung2 { get; set; }

        [Ignore]
        public bool IsReadonly { get { return Status != "NEU" && Status != "TMP"; } }

        [Ignore]
        public string DateGroup
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Datum) || Datum.Length == 0)
                {
                    return "?";
                }

                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("de-DE");

                // Datum must match the de-DE short date pattern (dd.MM.yyyy), or ParseExact throws
                // a FormatException. A Datum in July gives "Juli" followed by the year.
                DateTime date = DateTime.ParseExact(Datum, "d", culture);
                string year = date.Year.ToString();
                return date.ToString("MMMM", culture) + " " + year;
            }
        }
    }
}
