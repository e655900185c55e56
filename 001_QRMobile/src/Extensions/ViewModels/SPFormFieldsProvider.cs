/*
 * Gives the data form its entity properties and a data source. The list starts empty and is filled
 * by callers through EntityProperties, which returns the same list every time.
 */
using System.Collections.Generic;
using Telerik.XamarinForms.Input.DataForm;

namespace QRMobile.Helpers
{
    public class SPFormFieldsProvider : PropertyMetadataProviderBase
    {
        private readonly List<IEntityProperty> entityProperties = new List<IEntityProperty>();

        public SPFormDataSourceProvider DataSource { get; set; }

        public override List<IEntityProperty> EntityProperties
        {
            get
            {
                return this.entityProperties;
            }
        }
    }
}
