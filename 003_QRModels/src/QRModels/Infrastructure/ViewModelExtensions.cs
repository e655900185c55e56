using System.Runtime.CompilerServices;
using ObvoRio.ViewModels;
using ObvoRio.Services;
using ObvoRio.Infrastructure;
using Utilities;
using QRModels.ViewModels;
using static ObvoRio.ViewModels.QR;
using QRTypes;

namespace QRModels.Infrastructure
{
  public class MCQAnswerInfoVM : InfoViewModel<OMTypes.MCQAnswerInfo, MCQAnswerInfoVM>
  {
    bool _isSelected = false;
    bool _isCorrect;
    System.Drawing.Color _choiceColor;

    public MCQAnswerInfoVM() : base(null)
    {
    }

    public MCQAnswerInfoVM(OMTypes.MCQAnswerInfo model) : base(model)
    {
    }

    /// <summary>
    /// The choice text is shown after a " - " prefix.
    /// </summary>
    public string Choice => " - " + Model.Choice;
    public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

    /// <summary>Marks the row as the right answer (set by the MCQ page from its mode and Show Answers).</summary>
    public bool IsCorrect { get => _isCorrect; set => SetProperty(ref _isCorrect, value); }

    /// <summary>The colour of the choice's circle (set by the MCQ page); none until it is chosen.</summary>
    public System.Drawing.Color ChoiceColor { get => _choiceColor; set => SetProperty(ref _choiceColor, value); }

    /// <summary>A choice with markup is shown in a web view.</summary>
    public bool IsHtml => System.Text.RegularExpressions.Regex.IsMatch(Model.Choice ?? "", "<[a-zA-Z/][^>]*>");
  }
}
