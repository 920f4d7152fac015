using Signal;

namespace Ownion.Model
{
    /// <summary>
    /// This is the state of a model.
    /// </summary> 
    public enum ModelState
    {
        /// <summary>
        /// The lifecycle runs from INITALIZE to READY to DESTROY. Waiters follow these changes
        /// through stateChanged.
        /// </summary>
        INITALIZE,
        READY,
        DESTROY
    }

    /// <summary>
    /// This interface is used so that all Model being it Singleton, Duplicate
    /// or Simple could interract with the most abstract way possible.
    /// </summary>
    public interface IModel
    {
        void Reset();
        void Destroy();
    }

    /// <summary>
    /// This interface allows a model to be "waitable" that is to say that
    /// actors, mediators and others can follow its state.
    /// </summary>
    public interface IWaitableModel
    {
        /// <summary>
        /// This signal reports state changes, so watchers can react when a model's state changes.
        /// </summary>
        Signal<ModelState>  stateChanged { get; }
        ModelState          state { get; set; }
    }
}
