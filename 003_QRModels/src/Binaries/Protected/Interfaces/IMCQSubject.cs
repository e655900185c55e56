/*
 * Declares a multiple-choice question subject. It carries identity and display fields, purchase
 * and access state with an expiry, and flags for the learn and quiz modes. Async methods check
 * access and load question lists: up to an optional maximum, a quiz of a given count, or a
 * learning set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QRModels.Infrastructure
{
	public interface IMCQSubject
	{
		long ID { get; }
		short ChapterID { get; }
		int Count { get; }
		string Name { get; }
		string DisplayName { get; }
		string PurchaseID { get; }
		bool IsFree { get; }
		bool IsAccessible { get; }
		bool CanShowExpiry { get; }
		bool CanLearn { get; }
		bool CanQuiz { get; }
		ObvoRio.ViewModels.IAPData IAPRef { get; }
		string Expiry { get; }
		bool IsRandomTest { get; }

		bool HasAccess();
		Task CheckAccess();
		bool IsAlreadyPurchased();
		Task<IList<MCQInfoMiniVM>> GetQuestions(int? max = null);

		Task<IList<MCQInfoMiniVM>> Quiz(int count);
		Task<IList<MCQInfoMiniVM>> Learn();
	}
}
