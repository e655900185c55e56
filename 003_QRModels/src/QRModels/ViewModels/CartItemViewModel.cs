/*
 * Wraps one cart line for binding. Quantity writes go straight to the model and raise change
 * notices for Quantity and Total. Remove zeroes the quantity, and CartSummaryViewModel reacts to
 * that by dropping the line.
 */
using QRModels.Services;
using ObvoRio.Infrastructure;
using ObvoRio.Interfaces;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System.ComponentModel;

namespace QRModels.ViewModels
{
    public class CartItemViewModel : InfoViewModel<QRModels.Services.CartItem, CartItemViewModel>
    {

        /// <summary>
        /// Leaves the model null and does not create RemoveCommand.
        /// </summary>
        public CartItemViewModel():base(null){ }

        #region Constructor
        public CartItemViewModel(QRModels.Services.CartItem model) : base(model)
		{
            RemoveCommand = new QRDelegateCommand(_removeItem);			
		}

		private void _removeItem(object obj)
		{
            Remove();
        }

        #endregion

        #region Public Properties
        public short Quantity 
        { 
            get
            {
                return Model.Quantity;
            }
            set
            {
                // Notices go out only on a real change; Total is raised as well because it is
                // computed from Quantity.
                if(value != Model.Quantity)
                {
                    Model.Quantity = value;
                    OnPropertyChanged(nameof(Quantity));
                    OnPropertyChanged(nameof(Total));
                }
                
            }
                
        }

        public string Name 
        { 
            get 
            {
                return Model.Item.ItemClassSlim.Name;
            } 
        }

        public string Code
        {
            get
            {
                return Model.Item.ItemClassSlim.Code;
            }
        }

        public decimal CurrentStock
        {
            get
            {
                return Model.Item.CurrentStock;
            }
        }

        public decimal Total
        {
            get
            {
                // Computed on each read, e.g. a quantity of 3 at a price of 250 gives 750.
                return (Quantity * Model.Item.Price);
            }
        }

        public void Remove()
        {
            // Goes through the Quantity setter, so listeners see a Quantity change to 0 rather
            // than a separate removal event.
            Quantity = 0;           
        }


    /// <summary>
    /// Re-raises both notices for cases where the model was changed without using the setter.
    /// </summary>
    public void RefreshProperties()
    {
      OnPropertyChanged(nameof(Quantity));
      OnPropertyChanged(nameof(Total));
    }

        public System.Windows.Input.ICommand RemoveCommand { get; private set; }

		#endregion
	}
}
