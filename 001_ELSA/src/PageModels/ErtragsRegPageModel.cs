/*
 * Drives the edit form for a yield-regulation booking: a general ActionBuchung record plus a
 * linked ActionErtragsReg record holding the method name and yield figures. Init either resumes an
 * unfinished TMP booking of this kind or takes what the base class sets up. It then loads the
 * linked action and the matching regulation entries before ReloadData builds the property groups
 * shown on screen. Selection commands push list page models whose callbacks write the choices back
 * into the booking and the action, and the property callbacks do the same for dates, times, area
 * and yields. SaveItem writes the booking first and then the action pointing at it, and Done marks
 * the booking NEU before saving and leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Entities.Properties;
using ELSA.Services;
using Xamarin;


using ELSA.Utils;
using Acr.UserDialogs;

using SQLite.Net;

namespace ELSA.PageModels
{
  public class ErtragsRegPageModel : ActionPageModel
  {

    private string _message;
    /// <summary>
    /// The yield-regulation record edited here; after Init it is never null, being either loaded by
    /// the booking's ID or newly created, so later methods use it without checks.
    /// </summary>
    private ActionErtragsReg Action { get; set; }

    /// <summary>
    /// Regulation entries currently chosen; handed to the selection page as its preselection and
    /// replaced wholesale by RegulierungenSelected.
    /// </summary>
    protected List<IEntity> _regulierungen;

    public ErtragsRegPageModel(IDatabaseService dataService) : base(dataService)
    {
      // The regulation list is created here so that Init can add the stored entries to it.
      ResetBasicData();
    }

    public override void Init(object data)
    {

      // 1. check in database if buchung is already present
      if (data == null)
      {
        // With no data passed in, the first stored booking still in status TMP for this activity
        // is resumed, so an unfinished entry is continued instead of a second one being started.
        var existBuchungen = _dataService.GetConnection().Table<ActionBuchung>()
          .Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionErtragsReg.DBKEY);
        ActionBuchung existBuchung = null;
        if (existBuchungen.Count() >= 0)
        {
          foreach (ActionBuchung b in existBuchungen)
          {
            existBuchung = b;
            break;
          }
        }
        if (existBuchung != null)
          this._InitWithBuchung(existBuchung);
        else
          base.Init(data);
      }
      else
        base.Init(data);

      // A booking exists after this step; an existing one is used to look up its linked action by
      // BuchungId, and the first match is the one edited.
      if (this.Buchung == null)
        this.Buchung = new ActionBuchung(ActionErtragsReg.DBKEY);
      else
      {
        IEnumerable<ActionErtragsReg> existErtragsRegs = _dataService.GetConnection().Table<ActionErtragsReg>()
          .Where(v => v.BuchungId.Equals(this.Buchung.BuchungID));
        if (existErtragsRegs.Count() > 0)
          this.Action = existErtragsRegs.First();
      }

      if (this.Action == null)
        Action = new ActionErtragsReg();

      // Copied into a local so the query predicate compares against a plain string rather than a
      // property of the action.
      string regulierungName = Action.Name;

      foreach (ResourceRegulierung r in _dataService.GetConnection().Table<ResourceRegulierung>().Where(v => v.Name.Equals(regulierungName)))
      {
        _regulierungen.Add(r);
      }

      ReloadData();
    }

    private void ResetBasicData()
    {
      _regulierungen = new List<IEntity>();

    }

    /// <summary>
    /// Resets local Buchung to default.
    /// </summary>
    public override void ResetBuchungToDefault()
    {
      // The base reset runs first, then the stored action row is deleted by its ID and replaced by
      // an empty action together with an empty regulation list.
      base.ResetBuchungToDefault();
      _dataService.DeleteItem<ActionErtragsReg>(this.Action.ID);
      this.Action = new ActionErtragsReg();
      ResetBasicData();
    }

    /// <summary>
    /// Export current model.
    /// </summary>
    public override void Done()
    {
      // Only a TMP draft is promoted to NEU; since Init resumes only TMP bookings, a finished
      // booking is not picked up again as a draft.
      if (this.Buchung.Status == "TMP")
        this.Buchung.Status = "NEU";

      this.SaveItem();
      PopPageModel();
    }

    /// <summary>
    /// Save the item using the data service
    /// </summary>
    public override void SaveItem()
    {

      try
      {
        // The booking is stored first, then its object, ID and Schlag text are copied into the
        // action, which is how Init later finds this action through BuchungId.
        this.Buchung.UpdateDauer();
        _dataService.SaveItem(this.Buchung);

        this.Action.Buchung = this.Buchung;
        this.Action.BuchungId = this.Buchung.BuchungID;
        this.Action.Schlag = this.Buchung.Schlag;
        _dataService.SaveItem(this.Action);
      }
      catch (SQLiteException e)
      {
        // A database failure is logged and shown to the user instead of propagating, so Done still
        // leaves the page afterwards.
        Console.WriteLine("Message: " + e);
        _message = e.ToString();
        DisplayError.Execute(_message);
      }
    }

    private Command DisplayError
    {
      get
      {
        // Each access builds a new command that reads _message only when executed, so _message has
        // to be set before Execute is called.
        return new Command(() =>
        {
          AlertConfig config = new AlertConfig
          {
            Message = _message,
            Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:"
          };

          UserDialogs.Instance.Alert(config);
        });
      }
    }



    /// <summary>
    /// The SelectMitarbeiter command.
    /// </summary>
    public Command SelectMitarbeiter
    {
      get
      {
        return new Command(() =>
        {
          // In Wein mode several employees may be picked and the list stays open; otherwise the
          // list closes as soon as a non-empty selection arrives.
          bool weinMode = ((App)App.Current).Mode == App.AppMode.Wein;
          var mPageModel = new MitarbeiterListPageModel(_dataService);
          mPageModel.AllowsMultiSelection = weinMode;
          mPageModel.MitarbeitersSelected = new Command<List<IEntity>>((mitarbeiter) =>
          {
            MitarbeiterSelected(mitarbeiter);
            if (!weinMode && mitarbeiter != null && mitarbeiter.Count > 0)
              PopPageModel();
          });

          mPageModel.SetSelectedItems(_mitarbeiter);

          this.PushPageModel(mPageModel);
        });
      }
    }

    /// <summary>
    /// The SelectSchlaege command.
    /// </summary>
    private Command SelectSchlaege
    {
      get
      {
        return new Command(() =>
        {
          SchlagListPageModel schlagPageModel = new SchlagListPageModel(_dataService);
          schlagPageModel.EnableFilter = true;
          // Each selection change rewrites the booking's Schlag text and total size immediately.
          schlagPageModel.SchlaegeSelected = new Command<List<IEntity>>((schlaege) =>
          {
            SchlaegeSelected(schlaege);
            // Do not pop as multiple schlaege can be selected
          });
          schlagPageModel.AllowsMultiSelection = true;

          //Set all selected items
          schlagPageModel.SetSelectedItems(this._schlaege);

          PushPageModel(schlagPageModel);
        });
      }
    }


    /// <summary>
    /// The SelectRegulierung command.
    /// </summary>
    Command SelectRegulierung
    {
      get
      {
        return new Command(() =>
        {
          var regPageModel = new RegulierungListPageModel(_dataService);
          regPageModel.RegulierungenSelected = new Command<List<IEntity>>((regulierung) =>
          {
            RegulierungenSelected(regulierung);
            // The list closes once at least one method is selected.
            if (regulierung.Count > 0)
              PopPageModel();
          });
          regPageModel.SetSelectedItems(this._regulierungen);

          this.PushPageModel(regPageModel);
        });
      }
    }

    public void BemerkungSelected(string val)
    {
      Console.WriteLine("Bemerkung selected: " + val);
      this.Buchung.Buchungsbemerkung = val;
    }

    /// <summary>
    /// BeginDateSelected
    /// </summary>
    /// <param name="d">date</param>
    public void BeginDateSelected(DateTime d)
    {
      this.Buchung.Datum = d.ToString(App.DateFormat);
    }

    public void MitarbeiterSelected(List<IEntity> mitarbeiterList)
    {
      this._mitarbeiter = mitarbeiterList;
      UpdateMitarbeiterText();
    }

    public void MitarbeiterSelected(ResourceMitarbeiter m)
    {
      this._mitarbeiter = new List<IEntity>();
      this._mitarbeiter.Add(m);
      UpdateMitarbeiterText();
    }

    private void RegulierungSelected(ResourceRegulierung regulierung)
    {
      this.Action.Name = regulierung.Name;
    }

    public void RegulierungenSelected(List<IEntity> regulierungList)
    {
      // Only the first entry's name is stored on the action: a selection of A and B stores A, and
      // an empty selection clears the name.
      this._regulierungen = regulierungList;
      if (regulierungList.Count > 0)
        this.Action.Name = (regulierungList[0] as ResourceRegulierung).Name;
      else
        this.Action.Name = null;
    }

    private void SchlaegeSelected(List<IEntity> schlaege)
    {
      this._schlaege = schlaege;

      UpdateSchlagText();
    }

    private void UpdateMitarbeiterText()
    {
      string nameText = "";
      // Names are joined with a separator and the trailing one removed, so X and Y give X;Y; and
      // are stored as X;Y; an empty selection leaves the name empty, which ReloadData then shows
      // as the selection button.
      foreach (ResourceMitarbeiter m in this._mitarbeiter)
      {
        nameText += m.Name + ";";
      }
      if (nameText.Length > 1)
        nameText = nameText.Remove(nameText.Length - 1);
      this.Buchung.Name = nameText;
    }

    private void UpdateSchlagText()
    {
      string schlagText = "";
      foreach (ResourceSchlag s in this._schlaege)
      {
        // Each plot is written as Ident(Rang), and the trailing separator is dropped as for
        // employee names.
        schlagText += s.Ident + "(" + s.Rang + ");";
      }
      if (schlagText.Length > 1)
        schlagText = schlagText.Remove(schlagText.Length - 1);
      this.Buchung.Schlag = schlagText;

      double groesse = 0.0;
      // The booking size is the sum of all plot sizes; a size that is not a number is logged and
      // counted as zero, so sizes 2, abc and 3 give 5.
      foreach (ResourceSchlag s in this._schlaege)
      {
        try
        {
          groesse += Convert.ToDouble(s.Groesse);
        }
        catch (FormatException)
        {
          Console.WriteLine("Format expection for schlag size");
        }
      }
      this.Buchung.Groesse = "" + groesse;
    }

    public void SelectFlaeche(string val)
    {
      Console.Out.WriteLine("Flaeche changed: " + val);
      this.Buchung.Flaeche = val;
    }

    public override void ReloadData()
    {
      // Every call rebuilds all groups from the current booking and action values, in the order
      // Zeitraum, Schläge, Mitarbeiter, Verfahren, Ertrag, Bemerkungen.
      PropertyGroups = new ObservableCollection<PropertyGroup>();

      PropertyGroups = new ObservableCollection<PropertyGroup>();

      //Datum
      PropertyGroup dateGroup = new PropertyGroup("Zeitraum");
      dateGroup.Add("Datum", Buchung.Datum, PropertyType.Date, new Command<object>((dt) =>
      {
        Buchung.Datum = ((DateTime)dt).ToString(App.DateFormat);
      }));
      dateGroup.Add("Beginn", Buchung.Beginn, PropertyType.Time, new Command<object>((s) =>
      {
        BeginTimeSelected((TimeSpan)s);
      }));
      // The end time row is left out when sl_mode is set.
      if (!sl_mode)
      {
        dateGroup.Add("Ende", Buchung.Ende, PropertyType.Time, new Command<object>((s) =>
        {
          EndTimeSelected((TimeSpan)s);
        }));
      }
      PropertyGroups.Add(dateGroup);

      //Schlaege
      PropertyGroup schlagGroup = new PropertyGroup("Schläge");
      var schlagString = Buchung.Schlag;
      if (string.IsNullOrEmpty(schlagString))
      {
        // With no plot chosen the group shows a required button with a missing-value message; the
        // Teilfläche field, limited to 1 to 100 percent, appears only once a plot is set.
        Property p = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
        p.IsRequired = true;
        p.MissingValueErrorMessage = "Kein Schlag gewählt";
        schlagGroup.Add(p);
      }
      else
      {
        schlagGroup.Add(new Property("Schläge", schlagString, PropertyType.Generic, SelectSchlaege));
      }
      Property flaeche = new Property("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command<object>((v) =>
      {
        SelectFlaeche((string)v);
      }));
      flaeche.DisplayFormat = "{0} %";
      flaeche.MinValue = 1;
      flaeche.MaxValue = 100;
      if (!string.IsNullOrEmpty(Buchung.Schlag))
        schlagGroup.Add(flaeche);
      PropertyGroups.Add(schlagGroup);

      //Mitarbeiter
      PropertyGroup mbGroup = new PropertyGroup("Mitarbeiter");

      if (string.IsNullOrEmpty(Buchung.Name))
      {
        mbGroup.Add("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
      }
      else
      {
        // Once the stored name text is set, one row per entry in _mitarbeiter is shown, each
        // reopening the selection.
        foreach (ResourceMitarbeiter m in this._mitarbeiter)
        {
          mbGroup.Add("Mitarbeiter", m.Name, PropertyType.Generic, SelectMitarbeiter);
        }
      }

      PropertyGroups.Add(mbGroup);

      //Regulierung
      PropertyGroup regGroup = new PropertyGroup("Verfahren");
      var regulierung = this.Action.Name;
      if (string.IsNullOrEmpty(regulierung))
      {
        regGroup.Add("", "Verfahren auswählen ...", PropertyType.Button, SelectRegulierung);
      }
      else
      {
        regGroup.Add("Verfahren", regulierung, PropertyType.Generic, SelectRegulierung);
      }
      PropertyGroups.Add(regGroup);



      //Ertrag vor
      PropertyGroup ertragGroup = new PropertyGroup("Ertrag");
      // Yield values are kept as strings on the action, shown as 0 when unset and limited to 0 to
      // 9999; the as-cast in the callback stores null for any non-string value.
      Property evor = new Property("Ertrag vor [l/ha]", (Action.Evor != null ? Action.Evor : "0"), PropertyType.Decimal, new Command<object>((v) =>
      {
        Action.Evor = v as string;
      }));
      evor.MinValue = 0;
      evor.MaxValue = 9999;
      evor.DisplayFormat = "{0:###,##0.###}";
      ertragGroup.Add(evor);
      //Ertrag nach
      Property enach = new Property("Ertrag nach [l/ha]", (Action.Enach != null ? Action.Enach : "0"), PropertyType.Decimal, new Command<object>((v) =>
      {
        Action.Enach = v as string;
      }));
      enach.MinValue = 0;
      enach.MaxValue = 9999;
      enach.DisplayFormat = "{0:###,##0.###}";
      ertragGroup.Add(enach);

      //Augen
      Property augen = new Property("Augen / m²", (Action.Augen != null ? Action.Augen : "0"), PropertyType.Decimal, new Command<object>((v) =>
      {
        Action.Augen = v as string;
      }));
      augen.MinValue = 0;
      augen.MaxValue = 9999;
      augen.DisplayFormat = "{0:###,##0.###}";
      ertragGroup.Add(augen);

      PropertyGroups.Add(ertragGroup);




      //Bemerkung
      PropertyGroup bemGroup = new PropertyGroup("Bemerkungen");

      bemGroup.Add("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command<object>((v) =>
      {
        BemerkungSelected((string)v);
      }));
      PropertyGroups.Add(bemGroup);
    }

    public void BeginTimeSelected(TimeSpan ts)
    {
      string newBeginStrg = DateUtils.TimeSpanToString(ts);
      // A begin after the end raises the end to it, so the duration never turns negative.
      TimeSpan backendEnde = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);
      Buchung.Beginn = newBeginStrg;
      // Without a stored end the comparison is against the new begin itself, so Ende stays empty;
      // with Ende 09:00, a begin of 10:00 also sets Ende to 10:00.
      if (backendEnde.CompareTo(ts) < 0) Buchung.Ende = newBeginStrg;
    }

    public void EndTimeSelected(TimeSpan endTime)
    {
      // Beginn must hold a parseable time here, as TimeSpan.Parse throws otherwise; an end before
      // the begin is raised to it, so begin 08:00 and a picked end of 07:30 store 08:00.
      TimeSpan backendBeginn = TimeSpan.Parse(Buchung.Beginn);

      if (endTime.CompareTo(backendBeginn) < 0)
      {
        endTime = backendBeginn;
      }

      Buchung.Ende = DateUtils.TimeSpanToString(endTime);

    }

  }
}
