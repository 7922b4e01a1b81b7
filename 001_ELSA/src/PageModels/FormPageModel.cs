/*
 * Base page model for forms built from an ordered collection of property groups, which subclasses
 * fill in. IsValid and NonValidErrorMessage walk PropertyGroups in order and stop at the first
 * group that fails, so both report on the earliest group with a problem. OnPropertySelected turns
 * a tap on a property into a run of that property's ValueUpdated command. Destroy, Done, SaveItem
 * and ReloadData are empty virtual hooks, and the command properties stay null until a caller
 * assigns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using ELSA.Services;
using ELSA.Entities;
using ELSA.Entities.Properties;

namespace ELSA.PageModels
{
    public class FormPageModel : BasePageModel
    {
        public FormPageModel() : base()
        {
        }

        // MARK: - Form-Properties
        public ObservableCollection<PropertyGroup> PropertyGroups { get; protected set; }

        /// <summary>
        /// Returns false as soon as one group fails, without checking the groups after it.
        /// PropertyGroups must be set first, because a foreach over a null collection throws.
        /// </summary>
        public virtual Boolean IsValid()
        {
            foreach (PropertyGroup group in this.PropertyGroups)
            {
                if (!group.IsValid())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the missing-value message of the first group that reports a missing property, or
        /// null when no group does.
        /// </summary>
        public virtual String NonValidErrorMessage()
        {
            foreach (PropertyGroup group in this.PropertyGroups)
            {
                if (group.FirstMissingProperty() != null)
                {
                    return group.FirstMissingProperty().MissingValueErrorMessage;
                }
            }
            return null;
        }

        // Actions
        public Command UpdatePageToolbar { get; set; }

        public virtual void Destroy() { }

        public virtual void Done() { }

        public virtual void SaveItem() { }

        /// <summary>
        /// Base forms are editable; subclasses can override this to return true.
        /// </summary>
        public virtual bool IsReadonly()
        {
            return false;
        }

        public virtual void ReloadData() { }

        /// <summary>
        /// Every listed type except SimpleLabelText runs the property's ValueUpdated command with a
        /// null parameter. It runs only when the command is set and CanExecute(null) allows it.
        /// Types not listed, such as Number or CopyableText, fall to default and do nothing.
        /// </summary>
        public virtual void OnPropertySelected(Property property)
        {
            switch(property.Type)
            {
                case PropertyType.Generic:
                case PropertyType.Date:
                case PropertyType.Text:
                case PropertyType.Button:
                    if (property.ValueUpdated != null && property.ValueUpdated.CanExecute(null))
                    {
                        property.ValueUpdated.Execute(null);
                    }
                    break;
                case PropertyType.MenuButton:
                    if (property.ValueUpdated != null && property.ValueUpdated.CanExecute(null))
                    {
                        property.ValueUpdated.Execute(null);
                    }
                    break;
                case PropertyType.SyncButton:
                    if (property.ValueUpdated != null && property.ValueUpdated.CanExecute(null))
                    {
                        property.ValueUpdated.Execute(null);
                    }
                    break;
                case PropertyType.FormattedGeneric:
                case PropertyType.FormattedGenericDecimal:
                    if (property.ValueUpdated != null && property.ValueUpdated.CanExecute(null))
                    {
                        property.ValueUpdated.Execute(null);
                    }
                    break;
                case PropertyType.ReadOnlyMenu:
                    if (property.ValueUpdated != null && property.ValueUpdated.CanExecute(null))
                    {
                        property.ValueUpdated.Execute(null);
                    }
                    break;
                case PropertyType.SimpleLabelText:
                    break;
                default:
                    break;
            }
        }

        public Command<IDictionary> ShowConfirmInUserInterface { get; set; }

        public Command<IDictionary> ShowOptionsInUserInterface { get; set; }
    }
}
