/*
 * Client for assorted utility endpoints under the given url, or env.ProdBaseUrl, plus "utility/".
 * It covers MCQ subject lists and packs, CGHS locations and searches, app configuration,
 * demo-build checks, feature-access logging and a payment-modes email request. Each method wraps
 * one inherited GET or POST and returns the deserialized reply unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using HydraLib;
using Types.DataTypes;
using System.Net.Http;
using Types;
using ObvoRio;
using System.Web;
using Types.DataTypes.CQ;
using OMTypes;
using Taltevo.CommonTypes.DataTypes;
using Taltevo.CommonTypes;
using QRModels.ViewModels;
using QRModels.Infrastructure;

namespace ObvoRio.Services
{
    public class UtilityService : ClientServiceBase
    {
        public UtilityService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null) : base(device, logger, dispatcher, 
            (url ?? env.ProdBaseUrl) + "utility/")
        {

        }

        public async Task<IDictionary<String, int>> GetMCQSubjectList()
        {
            return await GetAsync<IDictionary<String, int>>("GetMCQSubjectList");
        }

        /// <summary>
        /// The tuple names subID, count and text exist only at compile time, so the reply has to
        /// fit the three-element shape by position. Because subID is nullable, an entry may carry
        /// no subject ID.
        /// </summary>
        public async Task<IDictionary<String, (Int16? subID, int count, string text)>> GetMCQSubjectList2()
        {
            return await GetAsync<IDictionary<String, (Int16? subID, int count, string text)>>("GetMCQSubjectList2");
        }

        public async Task<IList<MCQInfoPack>> GetMCQPackByCustomerCode(string custCode)
        {
            return await GetAsync<IList<MCQInfoPack>>("GetMCQPackByCustomerCode", 
                ("custCode", custCode));
        }

        /// <summary>
        /// Structured criteria like these are posted as a body, unlike the simpler lookups here
        /// that pass named pairs.
        /// </summary>
        public async Task<MCQInfoPack> GetMCQBySubjects(MCQSearchBySubject criteria)
        {
            return await PostAsync<MCQSearchBySubject, MCQInfoPack>("GetMCQBySubjects", criteria);
        }

        /// <summary>
        /// The subject list goes as one name/value pair beside num rather than as a posted body, so
        /// how it is encoded on the request is left to the base class.
        /// </summary>
        public async Task<MCQInfoPack> GetRandomMCQs2(int num, IEnumerable<Int16> subjects)
        {
            return await GetAsync<MCQInfoPack>("GetRandomMCQs2", 
                ("num", num), ("subjects", subjects));
        }

        public async Task<IList<CGHSLocation>> GetCGHSLocations()
        {
            var ret = await GetAsync<IList<CGHSLocation>>("GetCGHSLocations");
            return ret;
        }
        public async Task<SearchResult<CGHSInfo>> GetCGHS(CGHSSearchCriteria criteria)
        {
            return await PostAsync<CGHSSearchCriteria, SearchResult<CGHSInfo>>("GetCGHS", criteria);
        }
        public async Task<ConfigurationInfo> GetConfiguration()
        {
            var ret = await GetAsync<ConfigurationInfo>("GetConfiguration");
            return ret;
        }

        public async Task<bool> IsDemoBuild(string uid, String build)
        {
            var ret = await GetAsync<bool>("IsDemoBuild", ("uid", uid), ("build", build));
            return ret;
        }

        public async Task<bool> LogFeatureAccess(AppFeatrureAccessRequest request)
        {
            var ret = await PostAsync<AppFeatrureAccessRequest, bool>("LogFeatureAccess", request);
            return ret;
        }

        /// <summary>
        /// Uses a GET even though it asks the server to send an email, and returns the server's
        /// bool reply.
        /// </summary>
        public async Task<bool> SendPaymentModesInformationEmail(string name)
        {
            var ret = await GetAsync<Boolean>("SendPaymentModesInformationEmail", ("name", name));
            return ret;
        }
    }
}
