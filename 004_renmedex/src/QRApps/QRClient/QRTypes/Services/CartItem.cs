/*
 * Pairs a slim item with a quantity for a cart line.
 */
using Taltevo.CommonTypes;
using System.Runtime.Serialization;
namespace QRModels.Services
{
    [DataContract]
    public class CartItem
    {
        [DataMember]
        public ItemInfoSlim Item { get; set; }

        /// <summary>
        /// This public field carries DataMember, so it is the member serialized, while Quantity
        /// only wraps it.
        /// </summary>
        [DataMember]
        public short _quantity;
        public short Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
    }
}
