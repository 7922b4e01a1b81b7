/*
 * Converts between editable selection objects and ActionMaschinenDetail records, turning a
 * record's start time plus a duration in hours into a start and an end clock time, and back again.
 * MaschinenSelection covers a machine with an optional worker and remark, and MitarbeiterSelection
 * covers a worker alone. Each class either starts fresh, with Beginn set to the current time and
 * Ende left empty, or starts from an existing record. ToAction builds a new record from the
 * current fields and computes Dauer only when both times are present.
 */
using System;

namespace ELSA.Entities.Helper
{
    public class MaschinenSelection
    {
        public ResourceMaschine Maschine { get; set; }
        public ResourceMitarbeiter Mitarbeiter { get; set; }
        public string Beginn { get; set; }
        public string Ende { get; set; }
        public int Dauer { get; set; }
        public string Bemerkung { get; set; }

        public MaschinenSelection()
        {
            // The "H:mm" format drops the leading zero, so 8:05 becomes "8:05". TimeSpan.Parse in
            // ToAction accepts both this form and "HH:mm".
            Beginn = DateTime.Now.ToString("H:mm");
            Ende = null;
        }

        public MaschinenSelection(ActionMaschinenDetail existingAction)
        {
            Bemerkung = existingAction.Bemerkung;
            Beginn = existingAction.Beginn;
            
            // An empty stored start falls back to now, so the end time below is computed from a
            // real clock time. Example: Beginn "8:30" and Dauer "2" give Ende "10:30".
            // Convert.ToDateTime attaches today's date, which the "HH:mm" format then drops.
            if(String.IsNullOrEmpty(existingAction.Beginn)) Beginn = DateTime.Now.ToString("H:mm");
			DateTime start = Convert.ToDateTime(Beginn);
            TimeSpan dauer = TimeSpan.FromHours(Convert.ToDouble(existingAction.Dauer));
            // A start plus a duration that passes midnight wraps around, so 23:00 with Dauer "2"
            // yields Ende "01:00".
            Ende = (start+dauer).ToString("HH:mm");

            Mitarbeiter = new ResourceMitarbeiter();
            Mitarbeiter.Name = existingAction.Mitarbeiter;

            Maschine = new ResourceMaschine();
            Maschine.Name = existingAction.Maschine;
            Maschine.ID = existingAction.MaschineId;
        }

        public ActionMaschinenDetail ToAction()
        {
            
            ActionMaschinenDetail newMaschinenAktion = new ActionMaschinenDetail();

            // Mitarbeiter and Bemerkung are optional and skipped when null. Maschine is
            // dereferenced below without a check, so it must be set before ToAction is called.
            if(Mitarbeiter != null) newMaschinenAktion.Mitarbeiter = Mitarbeiter.Name;
            if(Bemerkung != null) newMaschinenAktion.Bemerkung = Bemerkung;
            
            newMaschinenAktion.Maschine = Maschine.Name;
            newMaschinenAktion.Beginn = Beginn;

            // Dauer is the difference of the two clock times in hours. "8:30" to "10:00" gives
            // 1:30, and TotalHours is 1.5, written as text in the current culture's number format.
            // Without an Ende, Dauer stays unset, and an Ende earlier than Beginn gives a negative
            // value.
            if(!string.IsNullOrEmpty(Beginn) && !string.IsNullOrEmpty(Ende)) {
                var tsBeginn = TimeSpan.Parse(Beginn);
                TimeSpan dauer = TimeSpan.Parse(Ende) - tsBeginn;
                newMaschinenAktion.Dauer = "" + dauer.TotalHours;
            }

            return newMaschinenAktion;
        }
    }

    public class MitarbeiterSelection
    {
        public MitarbeiterSelection()
        {
            Beginn = DateTime.Now.ToString("H:mm");
            Ende = null;
        }

        public MitarbeiterSelection(ActionMaschinenDetail existingAction)
        {
            Mitarbeiter = new ResourceMitarbeiter();
            Mitarbeiter.Name = existingAction.Mitarbeiter;

            // Any conversion failure is caught and ignored, leaving Ende null and Beginn as
            // already assigned, so ToAction later omits Dauer instead of the constructor throwing.
            try
            {
                Beginn = existingAction.Beginn;
                // A null start is shown as "00:00". Convert.ToDateTime on the null original also
                // yields the zero date, so Ende is then the duration read as a clock time; for
                // example, Dauer "3" gives "03:00".
                if (Beginn == null) Beginn = default(DateTime).ToString("HH:mm");
                DateTime start = Convert.ToDateTime(existingAction.Beginn);
                TimeSpan dauer = TimeSpan.FromHours(Convert.ToDouble(existingAction.Dauer));
                Ende = (start + dauer).ToString("HH:mm");

            }
			catch (Exception)
			{
			}
        }
        public ResourceMitarbeiter Mitarbeiter { get; set; }
        public string Beginn { get; set; }
        public string Ende { get; set; }

        public ActionMaschinenDetail ToAction()
        {

            ActionMaschinenDetail newMitarbeiterAktion = new ActionMaschinenDetail();

            // Unlike the machine variant, a missing worker is written as an empty name rather than
            // left unset.
            newMitarbeiterAktion.Mitarbeiter = Mitarbeiter != null ? Mitarbeiter.Name : "";
            
            newMitarbeiterAktion.Beginn = Beginn;

            if (!string.IsNullOrEmpty(Beginn) && !string.IsNullOrEmpty(Ende))
            {
                var tsBeginn = TimeSpan.Parse(Beginn);
                TimeSpan dauer = TimeSpan.Parse(Ende) - tsBeginn;
                newMitarbeiterAktion.Dauer = "" + dauer.TotalHours;
            }

            return newMitarbeiterAktion;
        }
    }
}
