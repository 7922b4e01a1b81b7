using System.Linq;
using Xamarin.Forms;
using ELSA.PageModels;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	/// <summary>
	/// Base of the booking pages; the form itself comes from FormPage. An unfinished booking
	/// ("TMP") is kept as a draft when the page is left, so its tile resumes it, and the toolbar
	/// offers to discard it.
	/// </summary>
	public abstract class ActionPage : FormPage
	{
		public ActionPage() : base()
		{
		}

		ActionPageModel ActionModel
		{
			get { return PageModel as ActionPageModel; }
		}

		protected override void UpdateToolbar()
		{
			base.UpdateToolbar();

			var ap = Xamarin.Forms.Application.Current as App;

			if (ap.Enable == App.EnableMode.Enabled && ActionModel.Buchung.Status == "TMP")
			{
				this.ToolbarItems.Add(new ToolbarItem("Verwerfen", "trash" + ThemeManager.Instance.ThemeIcons, () =>
				{
					this.PromptConfirm("Buchung verwerfen?", "", new Command<bool>((discard) =>
					{
						if (discard)
						{
							ActionModel.ResetBuchungToDefault();
						}
					}));
				}, ToolbarItemOrder.Default));
			}
		}

		/// <summary>
		/// Runs also when a picker is pushed on top; only leaving the page (it is no longer on the
		/// navigation stack) without "Fertig" stores the draft, once fields have been chosen.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (!Navigation.NavigationStack.Contains(this) && ActionModel.Buchung.Status == "TMP" && !string.IsNullOrEmpty(ActionModel.Buchung.Schlag))
			{
				ActionModel.SaveItem();
			}
		}
	}
}
