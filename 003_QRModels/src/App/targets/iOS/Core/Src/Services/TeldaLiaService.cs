/*
 * Client for the "AskTaltevo/" endpoints that search, submit, reply to, assign, approve and
 * reclassify clarification queries keyed by ticket numbers. Unlike the other service clients it
 * takes no environment object. Without an explicit url it falls back to the base class's
 * PRODBASEURL constant. Calls that carry a body use PostAsync, while approval and subject changes
 * send only query pairs through GetAsync2 and return nothing.
 */
using QRModels.Infrastructure;
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace QRModels.Services
{
	public class TeldaLiaService: ObvoRio.Services.ClientServiceBase
    {
		public TeldaLiaService(IDevice device, ILoggingService logger,
			               IDispatcher dispatcher, string url = null)
			          : base(device, logger, dispatcher, (url ?? ObvoRio.Services.ClientServiceBase.PRODBASEURL) + "AskTaltevo/")
		{ }

		public async Task<Types.SearchResult<ClarificationInfo>> SearchClarifications(ClarificationSearchCriteria criteria)
		{
			return await PostAsync<ClarificationSearchCriteria, Types.SearchResult<ClarificationInfo>>("SearchClarifications", criteria);
		}

		public async Task<IList<ClarificationInfo>> GetClarificationsAfter(string after)
		{
			return await GetAsync<IList<ClarificationInfo>>("GetClarificationsAfter", 
				("after", after)
			);
		}

		public async Task SubmitQuery(ClarificationQueryInfo queryInfo)
		{
			await PostAsync("SubmitQuery", queryInfo);
		}

		public async Task SubmitReply(TeldaLiaReply reply)
		{
			await PostAsync("SubmitReply",reply);
		}

		public async Task RejectReply(TeldaLiaRejectReply rejectReplyParam)
		{
			await PostAsync("RejectReply", rejectReplyParam);
		}

		public async Task AssignQuery(TeldaLiaAssign assignParam)
		{
			await PostAsync("AssignQuery", assignParam);
		}

		/// <summary>
		/// The result is read as a (bool, string) tuple; the Available and Link names are given
		/// only by this method's return type.
		/// </summary>
		public async Task<(bool Available, string Link)> IsServiceAvailable()
		{
			return await GetAsync<(bool, string)>("IsServiceAvailable");
		}

		public async Task<ClarificationContent> GetContent(string ticketNo)
		{
			return await GetAsync<ClarificationContent>("GetContent", 
				("ticketNo", ticketNo));
		}

		public async Task SaveReply(TeldaLiaReply reply)
		{
			await PostAsync("SaveReply", reply);
		}

		/// <summary>
		/// duration is sent even when the caller omits it, taking the default 0.9, and subjectID
		/// travels as a short next to the ticket number.
		/// </summary>
		public async Task ApproveQuery(string ticketNo, short subjectID, double duration = 0.9)
		{
			await GetAsync2("ApproveQuery",
				("ticketNo", ticketNo),
				("subjectID", subjectID),
				("duration", duration)
				);
		}

		public async Task UpdateSubject(string ticketNo, short subjectID)
		{
			await GetAsync2("UpdateSubject",
				("ticketNo", ticketNo),
				("subjectID", subjectID)
				);
		}
	}
}
