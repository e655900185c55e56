/*
 * Presents one catalog item for display. Text, price, image location and availability flags are
 * derived from the ItemInfoSlim model and its ItemClassSlim. For an item not on pre-order, stock
 * at or below zero offers a stock alert, stock up to the minimum threshold offers contact with
 * sales, and stock above it allows adding to cart when online sale is on. NotifyCommand registers
 * a stock alert. IsAddedToCart asks the app-wide shopping cart, and RefreshProperties re-raises it
 * after the cart changes.
 */
using Taltevo.CommonTypes;
using System;
using System.Windows.Input;
using Utilities;
using ObvoRio.ViewModels;
using ObvoRio.Infrastructure;
using Plugins;

namespace QRModels.ViewModels
{
    public class ItemInfoViewModel : InfoViewModel<ItemInfoSlim, ItemInfoViewModel>
    {

        public ItemInfoViewModel(ItemInfoSlim model) : base(model)
        {
            // Model.ID must have a value when the command runs. A false reply shows nothing, and
            // any exception is shown as an error alert.
            NotifyCommand = new QRDelegateCommand(async o =>
            {
                try
                {
                    var res = await Services.Items.RegisterNotifyStockAlarm(Model.ID.Value);
                    if (res)
                    {
                        QR.Instance.Alert.LongToast("Success", "You will be notfied when the item is available");
                    }
                }
                catch (Exception ex)
                {
                    QR.Instance.Alert.Error("Error", ex.Message);
                }
            });
        }

        /// <summary>
        /// The parameterless form has no model and no NotifyCommand.
        /// </summary>
        public ItemInfoViewModel() : base(null)
        {
        }


        #region Public Properties       
        public string Title
        {
            get
            {
               // An edition of "0" is left out, e.g. code B12, edition 3 and name Tax give
               // B12-3-Tax, while edition "0" gives B12-Tax.
               if (Model.FGEdition=="0")
                    return Model.ItemClassSlim.Code + "-" +Model.ItemClassSlim.Name;
                return Model.ItemClassSlim.Code + "-" + Model.FGEdition + "-" + Model.ItemClassSlim.Name;
            }
        }

        public string Name
        {
            get {
                // Follows the same edition rule, e.g. Tax, Edition 3. A null name becomes an empty
                // string only in the edition "0" case.
                if (Model.FGEdition == "0")
                    return Model.ItemClassSlim.Name??"";
                return Model.ItemClassSlim.Name + ", Edition " + Model.FGEdition;
                    }
        }

        public string Price
        {
            get {
                return Model.Price.ToCurrency();
            }
        }
      
        public string ImageUrl
        {
            // Built from the item ID and the lower-cased class code.
            get { return $"https://content.bookstore.example/Content/web2/images/{Model.ID}-{Model.ItemClassSlim.Code.ToLower()}.png"; }
        }

        public bool CanShowImage
        {
            get
            {
                // Requires one of four article types and excludes supplements.
                return (Model.ItemClassSlim.ArticleType == ArticleType.Book || Model.ItemClassSlim.ArticleType == ArticleType.Software || Model.ItemClassSlim.ArticleType == ArticleType.Registers || Model.ItemClassSlim.ArticleType == ArticleType.BookCombo) && !Model.ItemClassSlim.IsSupplement;
            }
        }

        public string Code
        {
            get
            {
                return Model.ItemClassSlim.Code;
            }
        }

        public bool IsNewRelease
        
        {
            get
            {
                return Model.IsNewRelease;
            }
        }

        public bool IsOutOfStock 
        {
            get
            {
                // Zero or negative stock counts as out of stock.
                return Model.CurrentStock <= 0;
            }
        }

        public string Category
        {
            get { return Model.ItemClassSlim.BookCategory.Enum2Description(); }
        }

        public bool CanShowOutOfStock 
        {
            // Items open for pre-order never show as out of stock.
            get { return IsOutOfStock && !IsPreOrder; }
        }

        public bool IsToBeReleased { 
        
            get
            {
                return Model.IsToBeReleased;
            }
        }

        public bool IsCombo
        {
            get
            {
                return Model.ItemClassSlim.IsCombo;
            }
        }

        public bool IsExaminationBook
        {
            get
            {
                return Model.ItemClassSlim.IsExaminationBook;
            }
        }

        public bool IsPreOrder
        {
            get
            {
                return Model.IsAvailableForPreorder;
            }
        }

        public bool IsOnlineSale
        {
            get
            {
                return Model.IsOnlinePurchaseAvailable;
            }
        }

        public bool CanAddToCart
        {
            get
            {
                // Pre-order or stock above the threshold, and online sale must also be on. E.g.
                // stock 5 with a threshold of 10 and no pre-order gives false.
                return (IsPreOrder || IsAboveThreshold)  && IsOnlineSale;
            }
        }

        public bool CanNotify
        {
            get
            {
                return IsOutOfStock && !IsPreOrder;
            }
        }

        public bool IsAboveThreshold
        {
            get
            {
                // The comparison is strict, so stock exactly at the threshold does not qualify.
                return Model.CurrentStock > Model.ItemClassSlim.MinStockThreshold;
            }
        }

        public string ReleaseDate
        {
            get
            {
                // Formats as day, abbreviated month and four-digit year; a null value formats to
                // an empty string.
                return string.Format("{0:dd-MMM-yyyy}", Model.FGReleaseDate);
            }
        }

        public bool CanShowContactSales
        {
            get
            {
                // True for stock above zero and up to the threshold, e.g. stock 5 with threshold
                // 10 gives true while stock 0 gives false.
                return Model.CurrentStock <= Model.ItemClassSlim.MinStockThreshold && !IsOutOfStock && !IsPreOrder;                    
            }
        }

        public bool HasEdition { 
            get
            {
                return Model.ItemClassSlim.ArticleType == ArticleType.Book;
            }
        }

        public bool HasAuthor
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Model.FGAuthor);
            }
        }

        public string UnitName
        {
            get
            {
               if( Model.ItemClassSlim.ArticleType ==  ArticleType.Book)
                    return "book";


               if (Model.ItemClassSlim.ArticleType == ArticleType.BookCombo)
                    return "combo";


               if (Model.ItemClassSlim.ArticleType == ArticleType.Software)
                    return "sheets";

               if (Model.ItemClassSlim.ArticleType == ArticleType.Registers)
                    return "Register";

                return string.Empty;

            }
        }

        public string Unit
        {
            get
            {
               // A unit suffix appears only when items are sold in groups, e.g. a sale unit of 5
               // on a book gives " per 5 book", with a leading space.
               if(Model.FGSaleUnit > 1)
               {
                    return $" per {Model.FGSaleUnit} {UnitName}";


                 }
                return string.Empty;
            }
        }

        public string Description {
            get
            {
                // Replaces the literal backslash sequence \r\n in the text, not real line breaks,
                // with <br/>. A null synopsis gives "Not Available".
                return Model.FGSynopsis?.Replace("\\r\\n", "<br/>") ?? "Not Available";
            }
        }

        public bool IsAddedToCart
        {
            get
            {
                return QR.Instance.Plugins.ShoppingCart.IsAddedToCart(this.Model);
            }
        }

        public ICommand AddToCartCommand { get; set; }

        public ICommand NotifyCommand { get; set; }

        #endregion

        #region Public Methods

        public void RefreshProperties()
        {
            OnPropertyChanged(nameof(IsAddedToCart));
        }

        #endregion

        #region Offer Codes
        public bool IsDiscountedPrice
        {
            get
            {
                // Either a positive offer price or a combo gross price that is set and differs
                // from Price counts as a discount.
                return (Model.OfferPrice > 0) || (Model.ComboGrossPrice > 0 && Model.ComboGrossPrice != Model.Price);
            }

        }

        public string DiscountText
        { 
            get
            {
                if(Model.ComboGrossPrice > 0)
                {
                    // Text is produced only for combo prices, e.g. Price 750 against
                    // ComboGrossPrice 1000 gives 75, so the text is "25% off". An OfferPrice
                    // discount gives no text.
                    return $"{100.0m - Math.Round(Model.Price / Model.ComboGrossPrice.Value * 100.0m):0}% off";
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
