/*
 * Constructors of the order view model. The parameterless one chains to the other, and a null
 * order gives an empty item list. Items is a new collection holding copies of the model's item
 * references, so adding to or removing from it leaves the model's own list unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QRTypes;
using Taltevo.CommonTypes;

namespace QRModels.ViewModels
{
    public partial class OrderInfoViewModel
    {
        public OrderInfoViewModel() : this(null)
        {
        }

        public OrderInfoViewModel(OrderInfo model) : base(model)
        {
            // These five dispatch modes make up the list of trackable modes.
            TrackableModes = new[] { DispatchMode.RegisteredPost, DispatchMode.SpeedPost, DispatchMode.Courier, DispatchMode.RegisteredParcel, DispatchMode.ExpressParcel };
            Items = new ObservableCollection<OrderLineItem>(model?.Items ?? new List<OrderLineItem>());
        }
    }
}
