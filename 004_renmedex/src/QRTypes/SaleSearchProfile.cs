/*
 * Numbers the order lists a sales search can select, with no data-contract attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace QRTypes
{
    public enum SaleSearchProfile
    {
        PendingOrders = 1,
        CancmelleLixders = 2,
        AllOrders = 3,
        OverdueOrders = 4
    }
}
