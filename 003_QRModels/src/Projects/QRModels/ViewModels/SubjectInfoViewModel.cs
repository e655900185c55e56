using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObvoRio.Infrastructure;
using OMTypes;
using QRModels.Infrastructure;
using Taltevo.CommonTypes;

namespace ObvoRio.ViewModels
{
    /// <summary>The in-app purchases a subject offers: timed access to its content and its MCQ pack.</summary>
    public class SubjectIAP
    {
        public IList<IAPData> Access { get; set; }
        public IAPData MCQ { get; set; }
    }

    /// <summary>A subject (a service area such as pay, pension or leave), with its counts and access for an entity.</summary>
    public class SubjectInfoViewModel : InfoViewModel<SubjectInfo, SubjectInfoViewModel>
    {
        public SubjectInfoViewModel() : base(null) { }

        public SubjectInfoViewModel(SubjectInfo model) : base(model)
        {
            SelectedCommand = new QRDelegateCommand(o => OnSelected?.Invoke(this));
        }

        /// <summary>Called when the subject is chosen in a subject list.</summary>
        public Action<SubjectInfoViewModel> OnSelected { get; set; }

        public System.Windows.Input.ICommand SelectedCommand { get; }

        public long ID => Model.ID;

        public string Name => Model.Name;

        /// <summary>The entity (OM, rule, ...) whose access this subject answers for.</summary>
        public EntityType ForEntity { get; set; } = EntityType.OM;

        public RuleType ForRuleType { get; set; } = RuleType.Rule;

        public bool IsAct => Model.IsAct;

        public bool IsRule => Model.IsRule;

        public SubjectwiseCount Count =>
            SessionManager.Instance?.Session?.Model.SubjectwiseCount?.FirstOrDefault(c => c.SubjectID == Model.ID)
            ?? new SubjectwiseCount { SubjectID = Model.ID };

        public bool IsAccessible => new FeatureAccessManager().HasAccess(this, ForEntity, ForRuleType);

        SubjectIAP _iap;

        [JsonIgnore]
        public SubjectIAP IAP => _iap ?? (_iap = string.IsNullOrEmpty(Model.IAP) ? null : JsonConvert.DeserializeObject<SubjectIAP>(Model.IAP));

        protected override void InitModel() => _iap = null;

        public IEnumerable<IAPData> IAPRefAccess => IAP?.Access;

        public bool IsPurchaseEnabled => Model.EnablePurchase;

        public bool CanPurchaseAccess => IsPurchaseEnabled && IAP?.Access?.Any() == true;

        public string EntityAccessPurchaseID =>
            $"{ForEntity}-{Model.ID}-{SessionManager.Instance.Session?.Model.Account.CustomerCode}-ACCESS";

        public override string ToString() => Name;
    }

    /// <summary>The subjects, fetched from the content service at start.</summary>
    public class SubjectSearchVM : SearchVM<KeywordSearchCriteria, SubjectInfoViewModel>
    {
        public SubjectSearchVM() : base("Subjects", null, false, 500)
        {
        }

        protected override async Task<IList<SubjectInfoViewModel>> PerformSearch(KeywordSearchCriteria criteria)
        {
            var subjects = await Services.OMS.GetSubjects();
            return subjects.Select(s => new SubjectInfoViewModel(s)).ToList();
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }
    }

    /// <summary>The signed-in session as it is kept on the device: the server's session model and the account.</summary>
    public class AppSessionInfoViewModel : InfoViewModel<CalroVex.Models.AppSessionInfoModel, AppSessionInfoViewModel>
    {
        public AppSessionInfoViewModel() : base(null) { }

        public AppSessionInfoViewModel(CalroVex.Models.AppSessionInfoModel model) : base(model) { }

        public AccountInfoViewModel AccountInfo { get; set; }

        public DateTime? LastPersistedDate { get; set; }

        /// <summary>A Mellelix Suite licence that carries mobile access replaces the mobile plan's access.</summary>
        public bool IsMellelixSuiteMobileAccessLicence =>
            Model?.MellelixLicence?.MobileAppSchemeID != null && Model.MellelixLicence.IsActive;
    }
}
