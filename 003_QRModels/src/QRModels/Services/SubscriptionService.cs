/*
 * Client for the subscription endpoints under the given url, or env.ProdBaseUrl, plus
 * "Subscription/". It covers plan listings, purchase reporting, plan codes and per-scheme access
 * data, each sent as one inherited GET or POST request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;
using QRTypes;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using QRModels.ViewModels;
using QRModels.Infrastructure;

namespace ObvoRio.Services
{
    public class SubscriptionService : ClientServiceBase
    {
        public SubscriptionService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null)
            : base(device, logger, dispatcher, (url ?? env.ProdBaseUrl) + "Subscription/")
        {

        }

        public async Task<IList<AppSchemeInfo>> GetSubscriptionPlans()
        {
            return await GetAsync<IList<AppSchemeInfo>>("GetSubscriptionPlans");
        }

        public async Task<IList<AppSchemeInfo>> GetSubscriptionPlansDetails(IList<AppSchemeType> acceptedSchemes)
        {
            return await PostAsync<IList<AppSchemeType>, IList<AppSchemeInfo>>("GetSubscriptionPlansDetails", acceptedSchemes);
        }

        /// <summary>
        /// Same kind of lookup as GetSubscriptionPlansDetails, but the accepted schemes are posted
        /// as raw short values instead of AppSchemeType entries, to the separate
        /// "GetSubscriptionPlansDetails2" action.
        /// </summary>
        public async Task<IList<AppSchemeInfo>> GetSubscriptionPlansDetails2(IList<short> acceptedSchemes)
        {
            return await PostAsync<IList<short>, IList<AppSchemeInfo>>("GetSubscriptionPlansDetails2", acceptedSchemes);
        }

        public async Task InAppPurchase(IAPPaymentInfo paymentInfo)
        {
            await PostAsync("InAppPurchase", paymentInfo);
        }

        /// <summary>
        /// The reply has to deserialize into unnamed string and bool pairs, since tuple element
        /// names do not exist at run time to guide that mapping.
        /// </summary>
        public async Task<IEnumerable<(string,bool)>> GetPurchasedConsumables()
        {
            return await GetAsync<IEnumerable<(string, bool)>>("GetPurchasedConsumables");
        }

        /// <summary>
        /// The plan code goes as a named pair through GetAsync2, and no reply value is returned.
        /// </summary>
        public async Task SubscribeToPlanByCode(String code)
        {
            await GetAsync2("SubscribeToPlanByCode", ("code", code));
        }

        public async Task<AppSchemeInfo> GetAppSchemeAccessControl(Int64 schemeID)
        {
            return await GetAsync<AppSchemeInfo>("GetAppSchemeAccessControl", ("schemeID", schemeID));
        }
    }
}
