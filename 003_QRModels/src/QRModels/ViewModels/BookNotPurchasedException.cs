/*
 * Defines a serializable exception type that signals a book has not been purchased, with the usual
 * message, inner-exception and serialization constructors.
 */
using System;

namespace QRModels.ViewModels
{
    [Serializable()]
    public class BookNotPurchasedException : System.Exception
    {
        public BookNotPurchasedException() : base() { }
        public BookNotPurchasedException(string message) : base(message) { }
        public BookNotPurchasedException(string message, System.Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Lets the runtime rebuild the exception from SerializationInfo when a serialized instance
        /// is read back.
        /// </summary>
        protected BookNotPurchasedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
        {
        }
    }
}
