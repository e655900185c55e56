/*
 * Plain data contract for one fillable form record. It holds the form's title and key, its XML
 * template, PDF location and path, the validation and synchronization flags, and created and
 * updated UTC times. It carries both DataContract and Serializable, every property is a
 * DataMember, and nothing is computed.
 */
using System;
using System.Runtime.Serialization;
namespace Taltevo.CommonTypes.Types
{
	[DataContract]
	[Serializable]
	public class FillableForm 
	{
		#region Properties
		[DataMember]
        public long? ID { get; set; }
		[DataMember]
        public string Title { get; set; }
		[DataMember]
        public string Key { get; set; }
		[DataMember]
        public long ItemID { get; set; }
		[DataMember]
        public string XmlTemplate { get; set; }
		[DataMember]
        public string PdfUrl { get; set; }
		[DataMember]
        public bool IsValidated { get; set; }
		[DataMember]
        public bool IsSynchronized { get; set; }
		[DataMember]
        public string IAP { get; set; }
		[DataMember]
        public short? AppScheme { get; set; }
		[DataMember]
        public DateTime CreatedUTC { get; set; }
		/// <summary>
		/// Nullable, whereas CreatedUTC is a plain DateTime and defaults to DateTime.MinValue when
		/// never assigned.
		/// </summary>
		[DataMember]
        public DateTime? UpdatedUTC { get; set; }
		[DataMember]
        public long SubjectID { get; set; }
		[DataMember]
        public string PDFPath { get; set; }
		#endregion
	}

}
