/*
 * Stands in the MCQ subject list as a pseudo-subject that builds a random test across subjects.
 * Access depends on the subscription: full MCQ access grants it, and with only random-test access
 * at least one subject must already be purchased. GetQuestions gathers the IDs of accessible
 * subjects in the chosen chapter and asks the data services for Count random questions over them.
 * Learn and Quiz then number the returned list.
 */
using QRModels.ViewModels;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;
using OMTypes;
using ObvoRio.Services;

namespace QRModels.Infrastructure
{
  public class MCQAllSubjectsViewModel : BaseViewModel, IMCQSubject
  {
    public long ID => 0;
    /// <summary>
    /// The number of questions requested from GetRandomMCQs2.
    /// </summary>
    public int Count => 25;

    public string Name => "All Subjects";
    public string DisplayName => "TAKE A RANDOM TEST";

    public string PurchaseID => string.Empty;

    public bool IsFree => false;
    public bool IsAccessible => HasAccess();

    public bool CanShowExpiry => false;
    public IAPData IAPRef => null;

    public string Expiry => string.Empty;

    public bool CanLearn
    {
      get
      {
        return false;
      }
    }

    public bool CanQuiz
    {
      get
      {
        return true;

      }
    }

    public bool IsRandomTest
    {
      get
      {
        return true;

      }
    }

    public short ChapterID { get; private set; }

    IDataServices Services { get; set; }

    public MCQAllSubjectsViewModel(IDataServices services, short chapterID = 1)
    {
      Services = services;
      ChapterID = chapterID;
    }

    public async Task CheckAccess()
    {
      // Each failing check shows an alert before throwing NoOpException; the random-test gate is
      // checked first.
      if (!SubscriptionManager.Instance.MCQAccess.IsRandomTestEnabled)
      {
        QR.Instance.Alert.Error("Purchase", "Please upgrade your plan to use this feature.");
        throw new NoOpException();
      }

      // IAPRef is always null here, so this reduces to a check of HasAccess.
      if (!IsAccessible && IAPRef == null)
      {
        QR.Instance.Alert.Error("Purchase", "Please purchase atleast one MCQ plan or subscribe to Premium plan to access this test.");
        throw new NoOpException();
      }
    }

    public async Task<IList<MCQInfoMiniVM>> GetQuestions(int? max = null)
    {
      // For example, accessible subjects 3 and 7 in the chapter give the list [3, 7], and 25
      // questions are then requested across them.
      var list = MCQManager.Instance.Subjects
        .Where(s => s.HasAccess() && s.ChapterID == ChapterID)
        .Select(s => s.ID)
        .Select(s => (short)s)
        .ToList();

      MCQInfoPack x = await Services.Utils.GetRandomMCQs2(Count, list);
      int i = 1;
      // Numbers the models' QuestionNo from 1 in the order the service returned them.
      return x.MCQForSubject.Select(m => { m.QuestionNo = i++; return new MCQInfoMiniVM(m); }).ToList();
    }

    public async Task<IList<MCQInfoMiniVM>> Learn()
    {
      var data = await GetQuestions();

      int i = 0;
      foreach (var q in data)
      {
        q.QNo = ++i;
        q.Total = data.Count;
        // A question is bookmarked when its PID is set and appears in the favourites.
        q.IsBookmarked = MCQManager.Instance.Favourites.Any(m => m == q.Model.PID.GetValueOrDefault() && q.Model.PID != null);
      }

      return data;
    }

    public async Task<IList<MCQInfoMiniVM>> Quiz(int count)
    {
      var data = await GetQuestions();

      int i = 0;
      foreach (var q in data)
      {
        q.QNo = ++i;
        q.Total = data.Count;
      }

      return data;
    }

    public bool HasAccess()
    {
      if (!SubscriptionManager.Instance.MCQAccess.IsEnabled)
      {
        if (SubscriptionManager.Instance.MCQAccess.IsRandomTestEnabled)
        {
          return MCQManager.Instance.Subjects.Any(m => m.IsAlreadyPurchased());
        }
        return false;
      }

      return true;
    }

    public bool IsAlreadyPurchased()
    {
      return false;
    }
  }
}
