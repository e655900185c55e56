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

    public MCQAnswerInfoVM() : base(null)
    {
    }

    public MCQAnswerInfoVM(OMTypes.MCQAnswerInfo model) : base(model)
    {
    }

    public string Choice => " - " + Model.Choice;
    public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
  }
}
