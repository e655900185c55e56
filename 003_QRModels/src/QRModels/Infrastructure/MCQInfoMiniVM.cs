/*
 * Wraps an MCQInfoMini model so a view can show one multiple-choice question with its choices,
 * reference and explanation. The question HTML, reference, explanation and choice list are each
 * built on first read and then cached in a field. Nothing clears these caches, so later model
 * changes are not picked up. The answer properties all read the one cached Choices list, so
 * selections made on those choice objects are what they see. QNo and Total must be set by the
 * caller.
 */
using OMTypes;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using QRModels.ViewModels;
using QRTypes;
using System.Collections.Generic;
using System.Linq;

namespace QRModels.Infrastructure
{
    public class MCQInfoMiniVM : InfoViewModel<MCQInfoMini, MCQInfoMiniVM>
    {
        string _questionHtml;
        bool _isBookmarked;
        string _reference;
        string _explanation;
        IList<MCQAnswerInfoVM> _choices;

        public MCQInfoMiniVM() : base(null)
        {
        }

        public MCQInfoMiniVM(MCQInfoMini model) : base(model)
        {
        }

        /// <summary>
        /// Tests the same condition that QuestionHtml uses to choose between its two branches.
        /// </summary>
        public bool IsHtml => !string.IsNullOrEmpty(Model.QuestionHtml);
                            
        public string Question => Model.Question ?? "";

        public string QuestionHtml
        {
            get
            {
                if (_questionHtml == null)
                {
                    if (!string.IsNullOrEmpty(Model.QuestionHtml))
                    {
                        var options = Plugins.GetContentStyleOptions();
                        // Appends a suffix to the style options before processing; for example, a
                        // colorClass of "x" becomes "x-mcq".
                        options.colorClass += "-mcq";
                        _questionHtml = ContentProcessor.ProcessHtml(Model.QuestionHtml, options);
                    }
                    else
                    {
                        var html = CommonMark.CommonMarkConverter.Convert(Model.Question ?? "");
                        // Falls back to an empty string so the null check above does not rerun the
                        // conversion on every read.
                        _questionHtml = html ?? "";
                    }
                    
                }

                return _questionHtml;
            }
        }

        public int QNo { get; set; }

        public int Total { get; set; }

        public bool IsAnswered
        {
            get
            {
                return Choices.Any(c => c.IsSelected);
            }
        }

        public bool IsCorrect
        {
            get
            {
                // Any single selected answer choice counts, so on a question with several answers,
                // picking one of them is enough.
                return Choices.Any(c => c.IsSelected && c.Model.IsAnswer); 
            }
        }

        public string Currency
        {
            get
            {
                // With QNo 3 and Total 10 this gives "3 / 10".
                return $"{QNo} / {Total}";
            }
        }

        /// <summary>
        /// Joins the answer choices in list order; answers "A" and "C" give "A, C". If no choice is
        /// an answer, Aggregate has no seed and throws InvalidOperationException.
        /// </summary>
        public string CorrectAnswer => Choices
                .Where(c => c.Model.IsAnswer).Select(c => c.Model.Choice)
                .Aggregate((a, b) => a + ", " + b);
        
        /// <summary>
        /// Single throws unless exactly one choice is selected.
        /// </summary>
        public string SelectedAnswer => Choices.Single(c => c.IsSelected).Model.Choice;

        public bool IsBookmarked
        {
            get
            {
                // The getter reads favourite status from MCQManager and never reads _isBookmarked.
                // A model with no PID always counts as not bookmarked.
                return Model.PID.HasValue && MCQManager.Instance.IsFavourite((int)Model.PID);
            }
            set
            {
                SetProperty(ref _isBookmarked, value);
            }
        }

        public bool HasReference => !string.IsNullOrEmpty(Model.RefHtml);

        public bool HasExplanation => !string.IsNullOrEmpty(Model.Explanation);

        public string Reference
        {
            get
            {
                if (_reference == null)
                {
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    // A null RefHtml is replaced by a placeholder div, so the cached value is
                    // never built from null.
                    doc.LoadHtml(Model.RefHtml ?? "<div><i>Reference not available</i></div>");

                    ContentProcessor.RefactorAnchorTags(doc);

                    _reference = doc.DocumentNode.OuterHtml;
                }
                
                return _reference;                
            }
        }

        public string Explanation
        {
            get
            {

                if (_explanation == null)
                {
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(Model.Explanation ?? "<div><i>Explanation not available</i></div>");

                    ContentProcessor.RefactorAnchorTags(doc);

                    _explanation = doc.DocumentNode.OuterHtml;
                }

                return _explanation;
                
            }
        }

        public IList<MCQAnswerInfoVM> Choices
        {
            get
            {
                if (_choices == null)
                {
                    _choices = new List<MCQAnswerInfoVM>(Model.Choices.Select(c => new MCQAnswerInfoVM(c)));
                }
                
                return _choices;
            }
        }        
    }
}
