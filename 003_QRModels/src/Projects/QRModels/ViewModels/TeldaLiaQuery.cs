/*
 * Wraps one clarification ticket for display and moderation. Each command sends one ticket-scoped
 * request through the TeldaLia service; RefreshModel then re-fetches the ticket by number and
 * replaces Model, which runs InitModel again. Failures either show an alert or are logged. The
 * read-only flags derive status, due, overdue and payment state from the model and the current UTC
 * time, and Content is fetched lazily in the background on first read.
 */
using Humanizer;
using QRTypes;
using ObvoRio.Infrastructure;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Utilities;

namespace ObvoRio.ViewModels
{
    public class TeldaLiaQuery : InfoViewModel<ClarificationInfo, TeldaLiaQuery>
    {
        public TeldaLiaQuery() : this(null)
        {

        }
        public bool IsModified { get; set; } = true;

        public TeldaLiaQuery(ClarificationInfo model) : base(model)
        {
            SubmitReplyCommand = new QRDelegateCommand(_SubmitReply);
            RejectReplyCommand = new QRDelegateCommand(_RejectReply);
            SaveReplyCommand = new QRDelegateCommand(_SaveReply);
            ApproveQueryCommand = new QRDelegateCommand(_ApproveQuery);
            UpdateSubjectCommand = new QRDelegateCommand(_UpdateSubject);
            AssignCommand = new QRDelegateCommand(_AssignQuery);

            // SingleOrDefault leaves SubjectVM null when no loaded subject has the ID, and throws
            // if two do.
            if (Model.SubjectID.HasValue)
            {
                SubjectVM = QR.Instance.SubjectSearchVM.Items
                    .SingleOrDefault(s => s.Model.ID == Model.SubjectID.Value);
            }
        }

        async void _UpdateSubject(object obj)
        {
            try
            {
                // Sends the currently selected SubjectVM's ID, so the selection must be set before
                // the command runs.
                await Services.TeldaLia.UpdateSubject(Model.TicketNo, SubjectVM.Model.ID);
                await RefreshModel();
            }
            catch(Exception ex)
            {
                QR.Instance.Alert.Error("Error", ex.Message);
            }
        }
        async void _ApproveQuery(object obj)
        {
            // The parameter is a confidence string, or "0.9" when it is absent or not a string. It
            // is parsed with the invariant culture, so "0.75" means 0.75 in every locale.
            var totalConfidence = (obj as string) ?? "0.9";
            try
            {
                await Services.TeldaLia.ApproveQuery(Model.TicketNo, SubjectVM.Model.ID, Double.Parse(totalConfidence, System.Globalization.CultureInfo.InvariantCulture));
                await RefreshModel();
            }
            catch(Exception ex)
            {
                QR.Instance.Alert.Error("Error", ex.Message);
            }
        }
        async void _AssignQuery(object name)
        {
            try
            {
                await Services.TeldaLia.AssignQuery(new TeldaLiaAssign
                {
                    TicketNo = this.Model.TicketNo,
                    Name = name.ToString()
                }) ;
                await RefreshModel();
            }
            catch(Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }
        public bool IsAnswered { get { return Model.Status == ClarificationStatus.Answered; } }

        public bool IsOverDue
        {
            get
            {
                if (Model.Status != ClarificationStatus.PendingApproval) return false;
                // Compares midnight UTC today with the submission time. For example, a submission
                // on the 1st at 10:00 gives 6.58 days on the 8th (not overdue) and 7.58 days on
                // the 9th (overdue).
                return (DateTime.UtcNow.Date - Model.SubmissionDate).TotalDays > 7;
            }
        }
        public bool IsDue { get { return Model.Status == ClarificationStatus.PendingApproval; } }

        /// <summary>
        /// A null period never equals the lifted enum value, so it yields false.
        /// </summary>
        public bool IsCat2 { get { return Model.period == (Pertainingperiods?)Pertainingperiods.From2006to2015; } }


        public bool IsDueForApproval
        {
            get
            {
                var days = (DateTime.UtcNow - Model.SubmissionDate).TotalDays;
                // True only for rejected tickets submitted more than two days ago.
                return Model.Status == ClarificationStatus.Rejected && days > 2;
            }
        }

        /// <summary>
        /// The elapsed time since submission, rendered as a human-readable phrase.
        /// </summary>
        public string DueForApprovalSince { get { return (DateTime.UtcNow - Model.SubmissionDate).Humanize
                    ();
        } }

        /// <summary>
        /// The deadline is ten days on from submission via AddBusinessDays, humanized relative to
        /// now.
        /// </summary>
        public string DueIn => Model.SubmissionDate.AddBusinessDays(10).Humanize();

        /// <summary>
        /// Either a receipt or an in-app purchase reference counts as payment.
        /// </summary>
        public bool IsPaid { get { return Model.ReceiptID != null || Model.IAPRefID != null; } }

        SubjectInfoViewModel _SubjectVM;
        public SubjectInfoViewModel SubjectVM
        {
            get { return _SubjectVM; }
            // SubjectName is derived from SubjectVM, so it is notified alongside it.
            set { SetProperty(ref _SubjectVM, value); OnPropertyChanged(nameof(SubjectName)); }
        }

        public string SubjectName { get { return SubjectVM?.Name ?? "Not Assigned"; } }


        public string DaysAgo { get { return Model.SubmissionDate.Humanize(); } }

        ClarificationContent _content;
        public ClarificationContent Content
        {
            get
            {
                // The first read returns null and starts a background fetch; bindings update when
                // the setter raises notification. Reads before the fetch completes start further
                // fetches.
                if (_content == null)
                    Task.Factory.StartNew(async () => await GetClarificationContent());
                return _content;
            }
            set
            {
                SetProperty(ref _content, value);
            }
        }

        string _reply;
        public string Reply
        {
            get {return _reply;}
            set { SetProperty(ref _reply, value); }
        }

        public async Task<ClarificationContent> GetClarificationContent()
        {
            // Fetches only when nothing is cached; otherwise returns the cached content.
            if (_content == null)
            {
                Content = await Services.TeldaLia.GetContent(Model.TicketNo);
            }
            return _content;
        }

        public ICommand SubmitReplyCommand { get; private set; }
        async void _SubmitReply(object o)
        {
            try
            {
                // The parameter is expected to be an ITeldaLiaContent; its reply text, format and
                // formatted HTML are sent together.
                var content = o as ITeldaLiaContent;
                await Services.TeldaLia.SubmitReply(new TeldaLiaReply
                {
                    TicketNo = this.Model.TicketNo,
                    Reply = content.Reply,
                    Format = content.ReplyFormat,
                    FormattedReplyHTML = content.FormattedReply
                });
                await RefreshModel();
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }

        public ICommand RejectReplyCommand { get; private set; }
        async void _RejectReply(object reason)
        {
            try
            {
                await Services.TeldaLia.RejectReply(new TeldaLiaRejectReply
                {
                    TicketNo = this.Model.TicketNo,
                    Reason = reason.ToString()
                });
                await RefreshModel();
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }

        public ICommand SaveReplyCommand { get; private set; }
        async void _SaveReply(object obj)
        {
            try
            {
                var content = obj as ITeldaLiaContent;
                await Services.TeldaLia.SaveReply(new TeldaLiaReply
                {
                    TicketNo = this.Model.TicketNo,
                    Reply = content.Reply,
                    Format = DataFormat.Html
                });
                await RefreshModel();
            }
            catch(Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }

        async Task RefreshModel()
        {
            var result = await Services.TeldaLia.SearchClarifications(new ClarificationSearchCriteria
            {
                Ticket = Model.TicketNo
            });
            // First throws when the search returns no ticket. Assigning Model reruns InitModel,
            // but among the computed flags only IsAnswered is notified here.
            var ticket = result.Result.First();
            this.Model = ticket;
            this.OnPropertyChanged(nameof(IsAnswered));
        }
        public ICommand ApproveQueryCommand
        {
            get;
        }

        public ICommand UpdateSubjectCommand { get; set; }

        public ICommand SelectedCommand
        {
            get; set;
        }

        public ICommand AssignCommand { get; set; }


        public bool IsEligibleForOMRef
        {
            get
            {
                // Basic and Trial schemes are eligible; every other scheme returns false.
                switch(Model.SubscriptionScheme)
                {
                    case Taltevo.CommonTypes.AppSchemeType.Basic:
                    case Taltevo.CommonTypes.AppSchemeType.Trial: return true;
                }
                return false;
            }
        }
    }
}
