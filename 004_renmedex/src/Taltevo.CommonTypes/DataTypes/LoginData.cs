/*
 * Carries the outcome of a login back to the caller: the user and stakeholder records, a session
 * key, client text and the next working day, plus flags for error, captcha, pending email
 * verification and reader licence.
 */
using System;

namespace Taltevo.CommonTypes.DataTypes
{
	[System.Runtime.Serialization.DataContract]
	[Serializable]
	public class LoginResult {
		[System.Runtime.Serialization.DataMember]
		public StakeholderUserInfo User { get; set; }
		[System.Runtime.Serialization.DataMember]
		public StakeholderInfo Stakeholder { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SessionKey { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string Client { get; set; }
		/// <summary>
		/// A non-nullable DateTime, so when it is not set it holds DateTime.MinValue rather than
		/// null.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public DateTime NextWorkingDay { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string ErrorMessage { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool IsError { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool RequireCaptcha { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool PendingEmailVerification { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool HasMellelixReaderLicence { get; set; }
    }
}
