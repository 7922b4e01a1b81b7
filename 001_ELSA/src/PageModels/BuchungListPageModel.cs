/*
 * Shows the stored bookings, optionally only those of one field, newest first and grouped by their
 * DateGroup text. ReloadData fills _buchungen, and the destroy flag and CleanBuchungList read only
 * that last loaded set. A tapped booking is sent through ActionModels by its Taetigkeit to a new
 * action page model, which receives the booking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.Services;

namespace ELSA.PageModels
{
    /// <summary>
    /// Bookings grouped by month, newest first, optionally only those of one field. A tapped
    /// booking opens on the action page of its Taetigkeit.
    /// </summary>
    public class BuchungListPageModel : ListPageModel
    {
        // Every spelling that DeleteBuchung knows.
        static readonly Dictionary<string, Func<IDatabaseService, ActionPageModel>> ActionModels =
            new Dictionary<string, Func<IDatabaseService, ActionPageModel>>
        {
            { "Pflanzung", d => new AussaatActionPageModel(d) },
            { "Pflanzen", d => new AussaatActionPageModel(d) },
            { ActionAussaat.DBKEY, d => new AussaatActionPageModel(d) },
            { ActionBeregnung.DBKEY, d => new BeregnungActionPageModel(d) },
            { "Bewässerung", d => new BeregnungActionPageModel(d) },
            { ActionDuengen.DBKEY, d => new DuengenActionPageModel(d) },
            { ActionErnte.DBKEY, d => new ErnteActionPageModel(d) },
            { "Lese", d => new ErnteActionPageModel(d) },
            { ActionErtragsReg.DBKEY, d => new ErtragsRegPageModel(d) },
            { ActionFertigation.DBKEY, d => new FertigationActionPageModel(d) },
            { ActionGLN.DBKEY, d => new GLNActionPageModel(d) },
            { "Grünlandverbesserung", d => new GLVActionPageModel(d) },
            { ActionGLV.DBKEY, d => new GLVActionPageModel(d) },
            { ActionMaschinen.DBKEY, d => new MaschinenActionPageModel(d) },
            { ActionPSM.DBKEY, d => new PSMActionPageModel(d) },
        };

        /// <summary>
        /// Stays empty until ReloadData runs, so until then the destroy option is hidden and
        /// cleaning deletes nothing.
        /// </summary>
        List<ActionBuchung> _buchungen = new List<ActionBuchung>();

        public BuchungListPageModel(IDatabaseService dataService) : base(dataService) { }

        /// <summary>
        /// Only bookings whose Schlag text lists this field as "Ident(Rang)".
        /// </summary>
        public ResourceSchlag FilterForSchlag { get; set; }

        public bool ShouldShowDestroyOpportunity
        {
            get { return _buchungen.Any(IsConfirmed); }
        }

        static bool IsConfirmed(ActionBuchung buchung)
        {
            // Only ALT and UEB count as confirmed; any other status, null included, does not.
            return buchung.Status == "ALT" || buchung.Status == "UEB";
        }

        static DateTime Date(ActionBuchung buchung)
        {
            DateTime date;
            // A Datum that does not parse in App.DateFormat leaves date at DateTime.MinValue, so
            // that booking sorts after every dated one.
            DateTime.TryParseExact(buchung.Datum, App.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            return date;
        }

        public override void ReloadData()
        {
            // Builds the key the bookings store. For example, Ident "12" with Rang 2 gives
            // "12(2)". The match is exact per ";" entry, so "112(2)" does not count.
            var schlag = FilterForSchlag == null ? null : FilterForSchlag.Ident + "(" + FilterForSchlag.Rang + ")";
            // Within one date, a higher BuchungID comes first.
            _buchungen = _dataService.GetItems<ActionBuchung>()
                .Where(b => (schlag == null || (b.Schlag ?? "").Split(';').Contains(schlag)))
                .OrderByDescending(Date).ThenByDescending(b => b.BuchungID).ToList();
            // GroupBy keeps groups in first-appearance order, so they follow the newest-first
            // sort.
            Items = _buchungen.GroupBy(b => b.DateGroup).Select(g => new Grouping<string, ActionBuchung>(g.Key, g)).ToList();
        }

        public void DeleteItem(ActionBuchung item)
        {
            _dataService.DeleteBuchung(item);
        }

        /// <summary>
        /// Deletes the confirmed bookings (ALT, UEB) of this list with their action rows, so they
        /// stay gone.
        /// </summary>
        public void CleanBuchungList()
        {
            // Deleted rows stay in Items until ReloadData runs again.
            foreach (var buchung in _buchungen.Where(IsConfirmed))
            {
                _dataService.DeleteBuchung(buchung);
            }
        }

        public override bool ShouldSelectItem(IEntity item)
        {
            // Only Taetigkeit texts listed in ActionModels, the alternative spellings included,
            // can be opened.
            return ActionModels.ContainsKey(((ActionBuchung)item).Taetigkeit);
        }

        public override void ItemSelected(IEntity item)
        {
            var buchung = (ActionBuchung)item;
            // Each tap creates a fresh model. Buchung is set before the push because PushPageModel
            // passes the model to its own Init, which takes that booking over.
            var model = ActionModels[buchung.Taetigkeit](_dataService);
            model.Buchung = buchung;
            PushPageModel(model);
        }
    }
}
