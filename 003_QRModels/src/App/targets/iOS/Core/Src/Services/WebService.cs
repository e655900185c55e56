/*
 * Customer address-book calls against the web host's "appcart/" root: listing a customer's
 * addresses, reading and setting the default one, and adding a new one. Lookups pass codes and ids
 * as GET query pairs, and adding posts the full address and returns the address the server sends
 * back.
 */
using QRModels.ViewModels;
using QRModels.Infrastructure;
using System;
using System.Collections.Generic;
using Taltevo.CommonTypes;
using System.Threading.Tasks;

namespace QRModels.Services
{
	public class WebService : ObvoRio.Services.ClientServiceBase
	{
		public WebService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null)
			: base(device, logger, dispatcher, (url ?? env.WebBaseUrl) + "appcart/")
		{ }

		public async Task<IList<AddressInfo>> GetCustomerAddress(string customerCode)
		{
			return await GetAsync<IList<AddressInfo>>("GetCustomerAddress", ("customerCode", customerCode));
		}


		public async Task<AddressInfo>GetCustomerDefaultAddress(string customerCode)
		{
			return await GetAsync<AddressInfo>("GetCustomerDefaultAddress", ("customerCode", customerCode));
		}


		/// <summary>
		/// The code is sent under the name stkhdrCode, unlike the customerCode used by the two
		/// lookups above.
		/// </summary>
		public async Task<AddressInfo> SetCustomerDefaultAddress(string stkhdrCode, long addressID)
		{
			return await GetAsync<AddressInfo>("SetCustomerDefaultAddress", ("stkhdrCode", stkhdrCode), ("addressID", addressID));
		}

		public async Task<AddressInfo> AddCustomerAddress(AddressInfo address)
		{
			return await PostAsync<AddressInfo, AddressInfo>("AddCustomerAddress", address);
		}
	}
}
