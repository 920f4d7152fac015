using Signal;

namespace Ownion.Model
{
    public abstract class AbstractStateModel : IModel, IWaitableModel
    {
        public Signal<ModelState> stateChanged { get { return _stateChanged; } }

        public ModelState state
        {
            get
            {
                return _state;
            }
            set
            {
                // Setting the same state again fires nothing.
                if(value != _state)
                {
                    _state = value;
                    Signal<ModelState> fired = _stateChanged;
                    _stateChanged = new Signal<ModelState>();
                    fired.Execute(_state);
                    // Listeners are cleared after each change, so any binding hears only the next
                    // state change and must rebind for later ones; a rebinding made while the
                    // change is heard goes to the new signal and so hears the next one.
                    fired.Dispose();
                }
            }
        }

        ModelState _state = ModelState.INITALIZE;
        Signal<ModelState> _stateChanged = new Signal<ModelState>();
        public virtual void Reset()
        {
            _stateChanged.Dispose();
        }
        public virtual void Destroy()
        {
            _stateChanged.Dispose();
        }
    }
}
