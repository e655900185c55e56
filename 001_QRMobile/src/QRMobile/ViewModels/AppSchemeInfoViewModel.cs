using System.Collections.Generic;
using System.Linq;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;

namespace ObvoRio.ViewModels
{
    /// <summary>A subscription plan as the subscription and upgrade pages show it, with its store price.</summary>
    public class AppSchemeInfoViewModel : InfoViewModel<AppSchemeInfo, AppSchemeInfoViewModel>
    {
        public AppSchemeInfoViewModel() : base(null) { }

        public AppSchemeInfoViewModel(AppSchemeInfo model) : base(model) { }

        public string PlanName => Model.AccessControl?.PlanName ?? Model.SchemeType?.ToString();

        public string Name => PlanName;

        public string Description => Model.Notes;

        public string LocalizedPrice { get; set; }

        public QRMobile.Infrastructure.InAppPurchaseManager.SubscriptionPurchaseHandle PurchaseHandle { get; set; }

        /// <summary>The plan's features, as its access control lists them.</summary>
        public IList<FeatureAccessDetail> Features
            => Model.AccessControl == null ? new List<FeatureAccessDetail>()
               : typeof(SchemeAccessControl).GetProperties().Where(p => p.PropertyType == typeof(FeatureAccessDetail))
                   .Select(p => p.GetValue(Model.AccessControl) as FeatureAccessDetail).Where(f => f != null).ToList();

        /// <summary>Whether moving to the other plan is an upgrade: a paid plan priced above this one.</summary>
        public bool CanUpgrade(AppSchemeInfoViewModel other)
            => other != null && !other.Model.IsFreeScheme && other.Model.PriceLocal > Model.PriceLocal;
    }
}
