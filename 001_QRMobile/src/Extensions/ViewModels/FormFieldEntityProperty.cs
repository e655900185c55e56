/*
 * Wraps one form field view model as an IEntityProperty for the data form, so the editor works on
 * a buffered copy of the value. The constructor seeds PropertyValue from the model's value. Edits
 * change only that buffer and raise change notifications through SetProperty. Commit copies the
 * buffer onto the view model's Value. OriginalValue reads the model's value each time rather than
 * keeping its own copy.
 */
using System;
using QRMobile.ViewModels;
using QRModels.ViewModels;
using Telerik.XamarinForms.Input.DataForm;

namespace QRMobile.Helpers
{
    public class FormFieldEntityProperty : BaseViewModelX, IEntityProperty
    {

        private FormFieldViewModel dataItem;

        private readonly string propertyName;

        private readonly EntityPropertyMetadata metadata;

        public FormFieldEntityProperty(FormFieldViewModel item, EntityPropertyMetadata metadata)

        {
            this.metadata = metadata;
            // The name is read once here, so the property keeps the name the model had at
            // construction.
            this.propertyName = item.Model.Name;
            this.dataItem = item;
            this._propertyValue = this.dataItem.Model.Value;
        }
        public object OriginalValue => dataItem.Model.Value;
        public EntityPropertyMetadata Metadata
        {
            get
            {
                return this.metadata;
            }
        }
        public object DataItem
        {
            get
            {
                return this.dataItem;
            }
        }

        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
        }

        private object _propertyValue;

        public object PropertyValue
        {
            get
            {
                return this._propertyValue;
            }

            set
            {
                this.SetProperty(ref this._propertyValue, value);
            }
        }

        public Type PropertyType
        {
            get
            {
                return this.dataItem.Model.CLRType;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.dataItem.Model.IsReadOnly;
            }
        }

        /// <summary>
        /// Nothing reaches the field until this runs; discarding the wrapper without calling Commit
        /// drops the edit.
        /// </summary>
        public void Commit()
        {
            this.dataItem.Value = this.PropertyValue;
        }
    }
}
