using QRModels.ViewModels;
using System;
using Telerik.XamarinForms.Common.DataAnnotations;

namespace QRMobile.Helpers
{
    /// <summary>
    /// Hands the field model's own rule check to the data form as a property validator.
    /// </summary>
    public class ValidationRuleValidator : IPropertyValidator
    {
        /// <summary>
        /// Gets or sets the negative feedback that describes the error.
        /// </summary>
        public string NegativeFeedback { get; set; }

        /// <summary>
        /// Gets or sets the positive feedback that describes the success.
        /// </summary>
        public string PositiveFeedback { get; set; }

        private FormFieldViewModel Field { get; set; }

        public ValidationRuleValidator(FormFieldViewModel field)
        {
            this.Field = field;
        }

        /// <summary>
        /// ValidateRule reports failure by throwing; any exception means invalid and its message
        /// becomes NegativeFeedback. Returns true only when ValidateRule completes.
        /// </summary>
        public bool Validate(object value)
        {
            var isValid = true;
            try
            {
                Field.Model.ValidateRule(value);
            }
            catch (Exception ex)
            {
                NegativeFeedback = ex.Message;
                isValid = false;
            }
            return isValid;
        }
    }
}
