/*
 * Declares a manager for separate book and form carts. It picks a cart by article type, checks
 * membership and saves the carts. It raises events when a cart changes, gains or loses an item, or
 * is cleared.
 */
using HydraLib.Attributes;
using QRModels.Services;
using Taltevo.CommonTypes;
using System;

namespace QRModels.Infrastructure
{
	public interface IShoppingCartManager
	{
		ShoppingCart BooksCart { get; set; }
		ShoppingCart FormsCart { get; set; }
		ShoppingCart GetCart(ArticleType at);
		event Action<ShoppingCart> CartChanged;
		bool IsAddedToCart(ItemInfoSlim item);
		void PersistCarts();
		void Initialize();
		event Action<ShoppingCart, ItemInfoSlim> OnItemAdded;
		event Action<ShoppingCart, ItemInfoSlim> OnItemRemoved;
		event Action<ShoppingCart> OnCleared;
	}
}
