/*
 * Exposes the app shopping-cart endpoints as async calls on the shared client base: cart
 * summaries, order placement, order lookup and search, cancellation, dispatch and address changes.
 * Its root is the given url, or the environment's web base url, plus "AppShoppingCart/". That is
 * the web host, not the production host used by the e-publishing client. Calls that carry a whole
 * cart, address or criteria object POST it, and calls keyed by an order code send GET query pairs.
 * No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using Taltevo.CommonTypes;
using System.Threading.Tasks;
using QRModels.ViewModels;
using QRModels.Infrastructure;

namespace QRModels.Services
{
	public class ShoppingCartService : ObvoRio.Services.ClientServiceBase
	{
		public ShoppingCartService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null)
			:base(device, logger, dispatcher, (url ?? env.WebBaseUrl) + "AppShoppingCart/")
		{ }

		public async Task<CartSummary> Summary(ShoppingCart cart)
		{
			return await PostAsync<ShoppingCart, CartSummary>("Summary", cart);
		}

		public async Task<SaleResult> PlaceOnlineOrder(ShoppingCart cart)
		{
			return await PostAsync<ShoppingCart, SaleResult>("PlaceOnlineOrder", cart);
		}

		public async Task<QRTypes.OrderInfo> GetOrderInfo(string orderCode)
		{
			return await GetAsync<QRTypes.OrderInfo>("GetOrderInfo",
				("orderCode", orderCode)
				);
		}

		public async Task<IList<QRTypes.OrderInfo>> ListOrders()
		{
			return await GetAsync<IList<QRTypes.OrderInfo>>("ListOrders");
		}
		
		public async Task<Types.SearchResult<QRTypes.OrderInfo>> SearchOrders(QRTypes.SalesSearchCriteria criteria)
		{
			return await PostAsync<QRTypes.SalesSearchCriteria, Types.SearchResult<QRTypes.OrderInfo>>("SearchOrders", criteria);
		}

		/// <summary>
		/// Cancellation goes out as a GET with the remarks as a query value, and the method returns
		/// whatever order info the server sends back.
		/// </summary>
		public async Task<QRTypes.OrderInfo> CancelOrder(string orderCode, string remarks)
		{
			return await GetAsync<QRTypes.OrderInfo>("CancelOrder",
				("orderCode", orderCode),
				("remarks", remarks));
		}

		public async Task<IEnumerable<DispatchMode>> GetDispatchModesFor(ShoppingCart cart)
		{
			return await PostAsync< ShoppingCart, IEnumerable<DispatchMode>>("GetDispatchModesFor", cart);
		}

		public async Task<AddressInfo> AddCustomerAddress(AddressInfo address)
		{
			return await PostAsync<AddressInfo, AddressInfo>("AddCustomerAddress", address);
		}

		public async Task<IEnumerable<QRTypes.SaleOrderDispatchInfo>> GetDispatchInfo(string orderCode)
		{
			return await GetAsync<IEnumerable<QRTypes.SaleOrderDispatchInfo>>("GetDispatchInfo",
				("orderCode", orderCode)
				);
		}

		/// <summary>
		/// The new address is referred to by its id only, so it must already exist, for example
		/// from AddCustomerAddress.
		/// </summary>
		public async Task<QRTypes.OrderInfo> UpdateAddress(string orderCode, long addressID)
		{
			return await GetAsync<QRTypes.OrderInfo>("UpdateAddress", ("orderCode", orderCode),
				("addressID", addressID));
		}
	}
}
