// Stand-in for the Unity engine (UnityEngine): animators. There is no controller asset: parameters
// are recorded as they are set, and a layer changes state only through Play, which tells the
// state machine behaviours added to the animator that the old state was left and the new one entered.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms }

    public struct AnimatorStateInfo
    {
        int _fullPathHash, _tagHash;
        float _length;
        internal AnimatorStateInfo(int fullPathHash, int tagHash, float length)
        {
            _fullPathHash = fullPathHash; _tagHash = tagHash; _length = length;
        }
        public int fullPathHash { get { return _fullPathHash; } }
        public int tagHash { get { return _tagHash; } }
        /// <summary>Seconds the state's clip lasts; a state played here lasts one second.</summary>
        public float length { get { return _length; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        readonly List<AnimatorStateInfo> _layers = new List<AnimatorStateInfo> { new AnimatorStateInfo() };
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

        public float speed = 1f;
        public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;

        /// <summary>Layers of the controller: the base layer, and any layer Play has reached.</summary>
        public int layerCount { get { return _layers.Count; } }

        /// <summary>FNV-1a hash of the name: the same name always gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) { hash ^= c; hash *= 16777619; }
            return (int)hash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _layers[layerIndex]; }

        /// <summary>Moves a layer (the base layer for -1) to the state.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            while (_layers.Count <= layer) _layers.Add(new AnimatorStateInfo());
            AnimatorStateInfo old = _layers[layer];
            _layers[layer] = new AnimatorStateInfo(stateNameHash, 0, 1f);
            foreach (StateMachineBehaviour b in _behaviours.ToArray()) b.OnStateExit(this, old, layer);
            foreach (StateMachineBehaviour b in _behaviours.ToArray()) b.OnStateEnter(this, _layers[layer], layer);
        }

        /// <summary>What the controller asset would hold: a behaviour told of state changes.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour) { _behaviours.Add(behaviour); }

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public void SetTrigger(string name) { _parameters[name] = true; }
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return _parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return _parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
    }
}
