/*
 * A row holding a customer's invoice total and net balance; the Display names give the column
 * headings shown to users.
 */
using System.ComponentModel.DataAnnotations;


namespace Taltevo.CommonTypes.DataTypes
{
    public class CustomerOutstandingBalance
    {
        [Display(Name = "Name")]
        public string CustomerName { get; set; }

        [Display(Name = "Code")]
        public string CustomerCode { get; set; }

        [Display(Name = "Invoice Total")]
        public decimal InvoiceTotal { get; set; }

        [Display(Name = "Net Balance")]
        public decimal NetBalance { get; set; }
    }
}
