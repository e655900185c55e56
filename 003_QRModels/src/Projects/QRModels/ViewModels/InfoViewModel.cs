/*
 * Generic base for view models that wrap a model object. Setting Model stores it and, when it is
 * non-null, calls the overridable InitModel hook. Copy builds a new P that shares the same model
 * reference.
 */
namespace ObvoRio.ViewModels
{
    public class InfoViewModel<T, P> : BaseViewModel
        where T : class
        where P : InfoViewModel<T, P>, new()
    {
        T _model;
        public T Model
        {
            get { return _model; }
            set
            {
                _model = value;
                SetProperty(ref _model, value);
                if (_model == null)
                    return;
                InitModel();
            }
        }

        protected InfoViewModel(T model)
        {
            // Runs InitModel from the base constructor, before the derived constructor body has
            // executed.
            Model = model;
        }

        public virtual P Copy()
        {
            var copy = new P();
            copy.Model = Model;
            return copy;
        }

        protected virtual void InitModel()
        {

        }
    }
}
