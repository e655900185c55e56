/*
 * Wraps an MCQInfoPack model in the shared info view model base and adds no members; the
 * parameterless constructor starts with a null model.
 */
using OMTypes;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;

namespace QRModels.ViewModels
{
    public class MCQInfoPackViewModel : InfoViewModel<MCQInfoPack, MCQInfoPackViewModel>
    {
        public MCQInfoPackViewModel()
            : base(null)
        {
        }
        public MCQInfoPackViewModel(MCQInfoPack model) : base(model)
        {
        }
    }
}
