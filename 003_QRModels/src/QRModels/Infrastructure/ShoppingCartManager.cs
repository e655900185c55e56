/*
 * Keeps a forms cart and a books cart, each saved as JSON through IDevice under its own key. Call
 * Initialize before use: it swaps in the stored carts and hooks their change events, so later
 * edits rewrite both keys and raise this manager's CartChanged.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using QRModels.Services;
using QRModels.ViewModels;
using Taltevo.CommonTypes;

namespace QRModels.Infrastructure
{
    /// <summary>The user's carts (books, and forms), kept on the device between runs.</summary>
    public class ShoppingCartManager : IShoppingCartManager
    {
        const string BooksKey = "CART-BOOKS";
        const string FormsKey = "CART-FORMS";
        readonly IDevice _device;

        public ShoppingCartManager(IDevice device)
        {
            _device = device;
            // These first carts are not hooked, so changes to them are neither saved nor reported.
            BooksCart = new ShoppingCart();
            FormsCart = new ShoppingCart();
        }

        public ShoppingCart BooksCart { get; set; }
        public ShoppingCart FormsCart { get; set; }

        public event Action<ShoppingCart> CartChanged;
        public event Action<ShoppingCart, ItemInfoSlim> OnItemAdded;
        public event Action<ShoppingCart, ItemInfoSlim> OnItemRemoved;
        public event Action<ShoppingCart> OnCleared;

        public ShoppingCart GetCart(ArticleType at) => at == ArticleType.Forms ? FormsCart : BooksCart;

        /// <summary>
        /// Matches by item ID only. An item with no class is looked for in the books cart, as is
        /// any article type other than Forms.
        /// </summary>
        public bool IsAddedToCart(ItemInfoSlim item)
            => GetCart(item.ItemClassSlim?.ArticleType ?? ArticleType.Book).CartItems.Any(i => i.Item.ID == item.ID);

        public void Initialize()
        {
            BooksCart = Load(BooksKey);
            FormsCart = Load(FormsKey);
        }

        public void PersistCarts()
        {
            _device.Store(BooksKey, JsonConvert.SerializeObject(BooksCart));
            _device.Store(FormsKey, JsonConvert.SerializeObject(FormsCart));
        }

        ShoppingCart Load(string key)
        {
            var stored = _device.Get(key);
            var cart = string.IsNullOrEmpty(stored) ? new ShoppingCart() : JsonConvert.DeserializeObject<ShoppingCart>(stored);
            // A change to either cart saves both, since PersistCarts writes the two keys together.
            cart.CartChanged += c =>
            {
                PersistCarts();
                CartChanged?.Invoke(c);
            };
            return cart;
        }
    }
}
