/*
 * Picks the display template for a form field from the view model's runtime type. Any item
 * matching none of the five types, including null, gets TextTemplate.
 */
using QRModels.ViewModels;
using Xamarin.Forms;
namespace QRMobile.Helpers
{
    public class FormFieldDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These are set by whoever declares the selector; a template left unset makes the selector
        /// return null for that field type.
        /// </summary>
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate NumberTemplate { get; set; }
        public DataTemplate DropDownTemplate { get; set; }
        public DataTemplate BooleanTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item switch
            {
                TextFormFieldViewModel _ => TextTemplate,
                NumericFormFieldViewModel _ => NumberTemplate,
                DropdownFormFieldViewModel _ => DropDownTemplate,
                BooleanFormFieldViewModel _ => BooleanTemplate,
                DateFormFieldViewModel _ => DateTemplate,
                _ => TextTemplate
            };
        }
    }
}
