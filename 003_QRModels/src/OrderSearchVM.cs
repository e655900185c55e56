/*
 * Searches sales orders through the shopping-cart service and wraps each result in an
 * OrderInfoViewModel, or holds a fixed list given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Taltevo.CommonTypes;
using ObvoRio.ViewModels;
using QRModels.Helpers;
using ObvoRio.Infrastructure;
using QRTypes;

namespace QRModels.ViewModels
{
    public class OrderSearchVM : SearchVM<SalesSearchCriteria, OrderInfoViewModel>
    {
        bool accountOnly;
        public OrderSearchVM(bool accountOnly = true)
            : base("Brivetro's Books", null, false, 40)
        {
            // FetchCount is set to 20 after the base receives 40.
            this.FetchCount = 20;
            this.accountOnly = accountOnly;
        }

        public OrderSearchVM(IList<OrderInfoViewModel> books)
            : base("Brivetro's Books", null, books != null, 40)
        {
            this.Items.AddRange(books);
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }

        protected override async Task<IList<OrderInfoViewModel>> PerformSearch(SalesSearchCriteria criteria)
        {
            try
            {
                // When accountOnly is true, which is the default, the search is limited to the
                // signed-in customer's code, overwriting any code already in the criteria.
                if (accountOnly)
                    criteria.CustomerCode = SessionManager.Instance.AccountInfo.CustomerCode;
                var res = await this.Services.ShoppingCart.SearchOrders(criteria);
                return res.Result.Select(o => new OrderInfoViewModel(o)).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields an empty list rather than an exception,
                // including a null reference when no account is signed in.
                QR.Instance.Logger.Error(ex, ex.Message);
            }
            return new List<OrderInfoViewModel>();
        }
    }
}
