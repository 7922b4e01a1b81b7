namespace ELSA.Pages
{
	/// <summary>
	/// Base of the booking pages; the form itself comes from FormPage.
	/// </summary>
	public abstract class ActionPage : FormPage
	{
		public ActionPage() : base()
		{
		}
	}
}
