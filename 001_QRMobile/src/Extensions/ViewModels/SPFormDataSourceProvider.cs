/*
 * Supplies picker choices for the data form. The constructor records each field's ValidValues
 * under its Name, skipping fields whose ValidValues are null or empty; when two fields share a
 * name, the later one wins. GetSourceForKey returns a new copy of the list for a key, or null when
 * that key has no choices.
 */
using QRModels.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Input.DataForm;

namespace QRMobile.Helpers
{
    public class SPFormDataSourceProvider : PropertyDataSourceProvider
    {
        private FillableFormViewModel VM { get; set; }

        public SPFormDataSourceProvider(FillableFormViewModel viewModel)
        {
            this.VM = viewModel;
            foreach (var field in viewModel.Fields)
            {
                if (field.Model.ValidValues?.Any() == true)
                {
                    ValuesMap[field.Model.Name] = field.Model.ValidValues;
                }
            }
        }

        /// <summary>
        /// A field initializer runs before the constructor body, so the map already exists when the
        /// constructor fills it.
        /// </summary>
        IDictionary<string, IList<object>> ValuesMap = new Dictionary<string, IList<object>>();

        public override IList GetSourceForKey(object key)
        {
            ValuesMap.TryGetValue(key.ToString(), out IList<object> list);
            if (list == null) return null;
            return list.ToList();
        }
    }
}
