using System.Collections.ObjectModel;
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Entities.Properties;

namespace ELSA.PageModels
{
    /// <summary>
    /// Settings screen: one row per settings screen, and the app version.
    /// </summary>
    public class SettingsPageModel : FormPageModel
    {
        public SettingsPageModel() : base()
        {
        }

        public override void ReloadData()
        {
            this.PropertyGroups = new ObservableCollection<PropertyGroup>();

            var group = new PropertyGroup(title: "Allgemein");
            group.Add("Synchronisation", null, PropertyType.PageNavigator, new Command(() => this.PushPageModel<SynchronisationPageModel>()));
            group.Add("Farbmodus", null, PropertyType.PageNavigator, new Command(() => this.PushPageModel<ColorModePageModel>()));
            group.Add("Impressum", null, PropertyType.PageNavigator, new Command(() => this.PushPageModel<ImprintPageModel>()));
            group.Add("Version", DependencyService.Get<IVersinInfo>().AppVersion, PropertyType.Generic, null);

            this.PropertyGroups.Add(group);
        }

        /// <summary>
        /// A navigator row opens its screen; every other type is handled by the base.
        /// </summary>
        public override void OnPropertySelected(Property property)
        {
            if (property.Type == PropertyType.PageNavigator)
                property.ValueUpdated.Execute(null);
            else
                base.OnPropertySelected(property);
        }
    }
}
