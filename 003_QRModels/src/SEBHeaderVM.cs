using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Hydra;
using Utilities;
using Serilog;

namespace QRModels.ViewModels
{
    public class SEBHeaderVM : InfoViewModel<SEBHeader, SEBHeaderVM>
    {
        string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string Publisher { get; set; } = "Brivetro Publishers (P) Ltd";

        [Display(Name = "Copyright Url")]
        public string CopyrightUrl { get; set; } = "https://content.swamypublishers.example/Content/swamyscontent/termsandconditions.html";

        /// <summary>
        /// This constructor is protected, so only this class or a subclass can wrap a model; other
        /// code uses the parameterless form, which passes a null model.
        /// </summary>
        protected SEBHeaderVM(SEBHeader model)
            : base(model)
        { }

        public SEBHeaderVM() : base(null)
        {
        }
        long? _EBookID;
        [Display(Name = "E-Book ID")]
        public long? EBookID
        {
            get => _EBookID;
            set => SetProperty(ref _EBookID, value);
        }

        long buildNumber;
        [Display(Name = "Build Number")]
        public long BuildNumber
        {
            get => buildNumber;
            set => SetProperty(ref buildNumber, value);
        }

        EBookFormat _Format;
        public EBookFormat Format
        {
            get => _Format;
            set => SetProperty(ref _Format, value);
        }

        string _passPhrase;
        [Display(Name = "Passphrase")]
        public string PassPhrase
        {
            get => _passPhrase;
            set => SetProperty(ref _passPhrase, value);
        }

        /// <summary>
        /// Builds a new SEBHeader from the current property values rather than from the wrapped
        /// model. The format becomes its description text, the build number becomes a string, and a
        /// missing EBookID becomes 0.
        /// </summary>
        public SEBHeader GetHeader()
        {
            return new SEBHeader()
            {
                Format = Format.Enum2Description(),
                Publisher = Publisher,
                Title = Title,
                BuildNumber = BuildNumber.ToString(),
                CopyrightUrl = CopyrightUrl,
                EBookID = EBookID.GetValueOrDefault(),
                PassPhrase = PassPhrase
            };
        }

    }
}
