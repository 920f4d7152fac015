/*
 * Holds an agent's physical body plus its origin and orientation, and pushes them to the
 * environment proxy. Initialize registers the body and places the agent, using the actor's
 * transform rotation when an actor exists, then listens to the body's changed signal. Each change
 * binds Update to the environment's updated signal. Update re-registers the body and unbinds
 * itself, so several changes in one frame lead to a single registration. SetOrigin moves the agent
 * through the proxy and needs the owner to be set.
 */
using UnityEngine;

using Fentanor.Type;
namespace Fentanor.AI.Core.Msa.Module
{
    public class BodyModule : AbstractModule
    {
        #region Members
        private Vector3 _origin = Vector3.zero;
        private Quaternion _orientation = Quaternion.identity;
        private Body _body = new Body();
        private Signal.Signal<Environment> _updatedSignal = null;
        #endregion

        #region Properties
        public Type.Body Body
        {
            get
            {
                return _body;
            }
        }

        public Vector3 Origin
        {
            get
            {
                return _origin;
            }
        }

        public Quaternion Orientation
        {
            get
            {
                return _orientation;
            }
        }
        #endregion
        
        public BodyModule(Vector3 origin, Quaternion orientation, Body body)
        {
            _body = body;
            _origin = origin;
            _orientation = orientation;

            _body.ComputeBoundingSphereRadiusFromBox();
            // Caches the squared radius from the value just computed. A box of size 2, 4, 6 gives
            // 1 * 1.414 = 1.414, squared to about 2.0.
            _body._sqrBoundingSphereRadius = body.boundingSphereRadius * body.boundingSphereRadius;
        }

        public void SetOrigin(Vector3 origin)
        {
            _origin = origin;
            _owner.environment.Proxy.RegisterBody(_owner, _body);
            // Without an actor, the stored orientation is used. With one, the actor's current
            // rotation is used and _orientation is left unchanged.
            if(_owner.actor == null)
                _owner.environment.Proxy.TryUpdateAgent(_owner, _origin, _orientation);
            else
                _owner.environment.Proxy.TryUpdateAgent(_owner, _origin, _owner.actor.gameObject.transform.rotation);
        }

        /// <summary>
        /// Unlike the one-argument overload, this does not re-register the body; it always uses the
        /// given rotation and also stores it.
        /// </summary>
        public void SetOrigin(Vector3 origin, Quaternion rotation)
        {
            _origin = origin;
            _orientation = rotation;
            _owner.environment.Proxy.TryUpdateAgent(_owner, _origin, _orientation);
        }

        public override void Initialize(Environment environment)
        {
            environment.Proxy.RegisterBody(_owner, _body);
            if (_owner.actor == null)
                _owner.environment.Proxy.TryUpdateAgent(_owner, _origin, _orientation);
            else
                _owner.environment.Proxy.TryUpdateAgent(_owner, _origin, _owner.actor.gameObject.transform.rotation);

            _updatedSignal = environment.updated;
            _body.changed.Bind(BodyChangedHandler);
        }


        private void BodyChangedHandler(Body body)
        {
            // Bound on every change; Update removes the binding after a single run.
            _updatedSignal.Bind(Update);
        }

        public override void Update(Environment environment)
        {
            if(_owner != null)
            {
                environment.Proxy.RegisterBody(_owner, _body);
            }
            _updatedSignal.Unbind(Update);
        }

        public override void Pause()
        {

        }

        public override void Resume()
        {

        }

        public override void Reset()
        {
            // Clearing the owner makes a pending Update skip registration while still unbinding
            // itself.
            _owner = null;
            _body.Reset();
            _orientation.Set(0, 0, 0, 0);
            _origin.Set(0, 0, 0);
        }

        public override System.Type Type()
        {
            return typeof(BodyModule);
        }
    }
}
