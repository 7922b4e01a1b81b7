using System;
using System.Reflection;

using Xamarin.Forms;

using TinyIoC;
using ELSA.Pages;
using ELSA.Services;

namespace ELSA.PageModels
{
	/// <summary>
	/// Root of all page models. A page model is shown on the page of the same name
	/// (XxxPageModel → ELSA.Pages.XxxPage) and pushed on the root navigation.
	/// </summary>
	public class BasePageModel
	{
		public BasePageModel()
		{
		}

		/// <summary>
		/// Calls the model's Init(object) with data if it has one, then builds its page (taking
		/// the app's database when that is the page's constructor) and hands the model to the
		/// page's PageModel property and binding context.
		/// </summary>
		public static Page ResolvePageModel<T>(object data, T pageModel) where T : BasePageModel
		{
			var modelType = pageModel.GetType();
			var init = modelType.GetMethod("Init", new[] { typeof(object) });
			if (init != null)
			{
				init.Invoke(pageModel, new[] { data });
			}

			var name = modelType.Name.Substring(0, modelType.Name.Length - "Model".Length);
			var pageType = modelType.Assembly.GetType("ELSA.Pages." + name);

			Page page;
			if (pageType.GetConstructor(new[] { typeof(IDatabaseService) }) != null)
			{
				page = (Page)Activator.CreateInstance(pageType, Database);
			}
			else
			{
				page = (Page)Activator.CreateInstance(pageType);
			}

			// The most derived PageModel property is the one the page reads.
			for (var t = pageType; t != null; t = t.BaseType)
			{
				var property = t.GetProperty("PageModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null)
				{
					property.SetValue(page, pageModel);
					break;
				}
			}
			page.BindingContext = pageModel;

			return page;
		}

		/// <summary>
		/// Creates a T with the app's database when that is its constructor, else a parameterless
		/// one, and shows it with no data.
		/// </summary>
		public void PushPageModel<T>() where T : BasePageModel
		{
			T model;
			if (typeof(T).GetConstructor(new[] { typeof(IDatabaseService) }) != null)
			{
				model = (T)Activator.CreateInstance(typeof(T), Database);
			}
			else
			{
				model = Activator.CreateInstance<T>();
			}

			Navigation.PushPage(ResolvePageModel(null, model), model);
		}

		/// <summary>
		/// Shows the given model; its Init gets the model itself as data.
		/// </summary>
		public void PushPageModel<T>(T pageModel) where T : BasePageModel
		{
			Navigation.PushPage(ResolvePageModel(pageModel, pageModel), pageModel);
		}

		public void PopPageModel()
		{
			Navigation.PopPage();
		}

		static IRootNavigation Navigation
		{
			get { return TinyIoCContainer.Current.Resolve<IRootNavigation>(); }
		}

		static IDatabaseService Database
		{
			get { return ((App)Application.Current).Database; }
		}
	}
}
