using System;
using System.Collections.Generic;
using System.Linq;

using ELSA.Services;
using ELSA.Entities;
using ELSA.Utils;

namespace ELSA.PageModels
{
	/// <summary>
	/// Base of the booking forms: one ActionBuchung with its chosen fields (Schläge) and employees.
	/// </summary>
	public abstract class ActionPageModel : FormPageModel
	{
		protected IDatabaseService _dataService;

		public ActionBuchung Buchung { get; set; }

		protected List<IEntity> _schlaege;
		protected List<IEntity> _mitarbeiter;

		// When set, the forms offer only a start time and no "Ende".
		protected bool sl_mode;

		public ActionPageModel(IDatabaseService dataService) : base()
		{
			_dataService = dataService;
			_schlaege = new List<IEntity>();
			_mitarbeiter = new List<IEntity>();
		}

		/// <summary>
		/// data is the page model that was pushed (usually this one): its Buchung is taken over.
		/// With a Buchung, the chosen fields and employees are looked up from its texts.
		/// </summary>
		public virtual void Init(object data)
		{
			var model = data as ActionPageModel;
			if (model != null)
			{
				Buchung = model.Buchung;
			}

			if (Buchung == null)
				return;

			// Ende is not stored: it is shown again as Beginn plus the stored Dauer, so the duration
			// follows a changed Beginn or Ende.
			double dauer;
			if (string.IsNullOrEmpty(Buchung.Ende) && !string.IsNullOrEmpty(Buchung.Beginn) && double.TryParse(Buchung.Dauer, out dauer))
				Buchung.Ende = DateUtils.TimeSpanToString(TimeSpan.Parse(Buchung.Beginn) + TimeSpan.FromHours(dauer));

			// Buchung.Schlag holds "Ident(Rang)" entries and Buchung.Name the names, both joined by ";".
			var schlagKeys = (Buchung.Schlag ?? "").Split(';');
			_schlaege = new List<IEntity>();
			foreach (var schlag in _dataService.GetConnection().Table<ResourceSchlag>())
			{
				if (schlagKeys.Contains(schlag.Ident + "(" + schlag.Rang + ")"))
				{
					_schlaege.Add(schlag);
				}
			}

			_mitarbeiter = new List<IEntity>();
			foreach (var name in (Buchung.Name ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var mitarbeiter = _dataService.GetConnection().Table<ResourceMitarbeiter>().Where(v => v.Name.Equals(name)).FirstOrDefault();
				if (mitarbeiter != null)
				{
					_mitarbeiter.Add(mitarbeiter);
				}
			}
		}

		/// <summary>
		/// Continues the stored booking: the whole Init runs again as if this model had been pushed
		/// with it.
		/// </summary>
		protected void _InitWithBuchung(ActionBuchung buchung)
		{
			Buchung = buchung;
			Init(this);
		}

		/// <summary>
		/// Deletes the stored booking and starts a new one of the same Taetigkeit.
		/// </summary>
		public virtual void ResetBuchungToDefault()
		{
			_dataService.DeleteItem<ActionBuchung>(Buchung.BuchungID);
			Buchung = new ActionBuchung(Buchung.Taetigkeit);
			_schlaege = new List<IEntity>();
			_mitarbeiter = new List<IEntity>();
		}

		public override bool IsReadonly()
		{
			return Buchung.IsReadonly;
		}
	}
}
