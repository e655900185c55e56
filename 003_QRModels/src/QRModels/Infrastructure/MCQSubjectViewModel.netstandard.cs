/*
 * Presents one MCQ subject, controlling access to it and loading its questions. Access holds when
 * the subscription enables MCQ, when the subject has no MCQ in-app purchase data, or when a
 * purchase record stored on the device under PurchaseID has not expired. CheckAccess offers a
 * consumable purchase when access fails. GetQuestions loads the subject's questions by name; Learn
 * numbers all of them and Quiz samples some at random.
 */
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;
using Humanizer;
using OMTypes;
using Newtonsoft.Json;
using ObvoRio.Services;
using ObvoRio.Infrastructure;

namespace QRModels.Infrastructure
{
  public class MCQSubjectViewModel : BaseViewModel, IMCQSubject
  {
    private string _expiry;

    public SubjectInfoViewModel Subject { get; set; }

    public int Count { get; set; }
    public string UpdatedUTC { get; set; }

    public long ID => Subject.Model.ID;

    public string DisplayName => $"{Subject.Name} ({Count})";

    public string Name => Subject.Name;

    /// <summary>
    /// Device storage key for this subject's purchase record; for example, subject 12 gives MCQ-12-
    /// followed by the account's customer code.
    /// </summary>
    public string PurchaseID => $"MCQ-{Subject.Model.ID}-{SessionManager.Instance.Session.Model.Account.CustomerCode}";

    public bool IsFree => IAPRef == null;
    public bool IsAccessible => HasAccess();

    public bool CanShowExpiry => IsAccessible && !IsFree && !SubscriptionManager.Instance.MCQAccess.IsEnabled;
    public IAPData IAPRef => Subject.IAP.MCQ;

    public string Expiry
    {
      // Reads back as "Expires " plus the value last set, which IsAlreadyPurchased fills in.
      get => "Expires " + _expiry;
      set => SetProperty(ref _expiry, value);
    }

    public bool CanLearn
    {
      get
      {
        return true;
      }
    }

    public bool CanQuiz
    {
      get
      {
        return true;
      }
    }

    public bool IsRandomTest => false;

    IDataServices Services { get; set; }

    public short ChapterID => Subject.Model.Chapter.ID;

    public MCQSubjectViewModel(IDataServices services)
    {
      Services = services;
    }

    public bool HasAccess()
    {
      return SubscriptionManager.Instance.GetContentAccessDetail(EntityType.MCQ).IsEnabled || IsFree || IsAlreadyPurchased();
    }

    public async Task CheckAccess()
    {
      if (!HasAccess())
      {
        // HasAccess failing implies IsFree is false, so IAPRef is non-null in this prompt.
        if (await QR.Instance.Alert.Confirm("Purchase", $"Would you like to purchase a {IAPRef.AccessDays} DAY access to MCQ on {Subject.Name} ?", "Yes", "No"))
        {
          // Expiry is now plus AccessDays, or 30 days when that is missing, passed through
          // EndOfTheDay; for example, AccessDays 7 gives a date seven days ahead.
          ConsumablePurchaseData cpd = new ConsumablePurchaseData
          {
            IAPRef = IAPRef?.IAPRef,
            ID = PurchaseID,
            Entity = EntityType.MCQ,
            PID = Subject.Model.ID,
            Title = Subject.Name,
            PurchaseDate = DateTime.UtcNow,
            Expiry = DateTime.UtcNow.AddDays(IAPRef?.AccessDays ?? 30).EndOfTheDay(),
            UUID = Plugins.Device.GetMachineID(),
          };

          var transID = await Plugins.PurchaseConsumable(cpd);
          // An empty transaction ID counts as no purchase and falls through to
          // FeatureNotAccessibleException, as does declining the prompt.
          if (!string.IsNullOrEmpty(transID))
          {
            cpd.TransactionID = transID;

            OnPropertyChanged(nameof(IsAccessible));
            return;
          }
        }

        throw new FeatureNotAccessibleException();
      }
    }

    public bool IsAlreadyPurchased()
    {
      // Reading the record has side effects: a live record sets Expiry from its humanized date,
      // and an expired one is cleared by storing null.
      var ret = Plugins.Device.Get(PurchaseID);
      if (string.IsNullOrEmpty(ret))
      {
        return false;
      }

      var x = JsonConvert.DeserializeObject<ConsumablePurchaseData>(ret);

      if (x.Expiry > DateTime.UtcNow)
      {
        Expiry = x.Expiry.Humanize();
        return true;
      }

      Plugins.Device.Store(PurchaseID, null);
      return false;
    }

    public async Task<IList<MCQInfoMiniVM>> GetQuestions(int? max = null)
    {
      // Looks up this subject's name among MCQManager's subjects, and Single throws unless exactly
      // one subject has this ID; the results are ordered by QuestionNo.
      MCQSearchBySubject o = new MCQSearchBySubject
      {
        Subjects = new string[] { MCQManager.Instance.Subjects.Single(s => s.ID == ID).Name },
      };

      var src = await Services.Utils.GetMCQBySubjects(o);

      return src.MCQForSubject.Select(m => new MCQInfoMiniVM(m))
        .OrderBy(m => m.Model.QuestionNo).ToList();

    }

    public async Task<IList<MCQInfoMiniVM>> Learn()
    {
      var data = await GetQuestions();

      int i = 0;
      foreach (var q in data)
      {
        q.QNo = ++i;
        q.Total = data.Count;
        q.IsBookmarked = MCQManager.Instance.Favourites.Any(m => m == q.Model.PID.GetValueOrDefault() && q.Model.PID != null);
      }

      return data;
    }

    public async Task<IList<MCQInfoMiniVM>> Quiz(int count)
    {
      var data = await GetQuestions();

      // The sample length is capped at the question count, so count 10 over 4 questions asks for 4
      // indexes; Total then holds the number picked.
      var indexes = Math.Min(count, data.Count).GenerateRandomSequence(data.Count).ToList();

      var src = new List<MCQInfoMiniVM>();

      int i = 0;
      foreach (var index in indexes)
      {
        var q = data[index];
        q.QNo = ++i;
        q.Total = indexes.Count;
        src.Add(q);
      }

      return src;
    }
  }
}
