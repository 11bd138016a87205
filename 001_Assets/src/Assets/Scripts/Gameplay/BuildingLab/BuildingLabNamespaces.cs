/*
 * State machine behaviour that tells a component on the Animator's object, or on its nearest
 * ancestor that has one, when its state is entered or left. It does this by sending
 * OnScriptStateEnter and OnScriptStateExit messages carrying a configured index. The component
 * type is resolved from its name in OnEnable, and the found component is cached on the first state
 * callback.
 */
using System;
using UnityEngine;

namespace Our
{
    public class AnimationBehaviourNotifyState : StateMachineBehaviour
    {
        private const string TAG = "AnimationBehaviourNotifyState: ";

        [Header("Sends state index to OnScriptStateEnter() and OnScriptStateExit()")]
        [SerializeField] protected string _ClassToNotify;
        [SerializeField] protected int _ScriptStateIndex;
        private Type _ClassToNotifyType;

        Component _CachedComponentToNotify;

        private void OnEnable()
        {
            if (_ClassToNotify.IsEmptyOrNull())
            {
                Debug.LogError(TAG + "Class name not set correctly.");
                return;
            }

            if (_ClassToNotifyType == null)
            {
                // Type.GetType needs the namespace-qualified name, such as Our.ClassName for a
                // type in the Our namespace, and an assembly-qualified name for types outside the
                // calling assembly or mscorlib.
                _ClassToNotifyType = Type.GetType(_ClassToNotify);
                if (_ClassToNotifyType == null)
                {
                    Debug.LogError(TAG + "Class name not found!");
                    return;
                }
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The lookup is retried on every callback until a component is found and cached.
            FindCachedComponent(animator);
            _CachedComponentToNotify.SendMessage("OnScriptStateEnter", _ScriptStateIndex);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            FindCachedComponent(animator);
            _CachedComponentToNotify.SendMessage("OnScriptStateExit", _ScriptStateIndex);
        }

        void FindCachedComponent(Animator animator)
        {
            if (_CachedComponentToNotify == null)
            {
                _CachedComponentToNotify = FindComponent(animator.gameObject, _ClassToNotifyType);
                if (_CachedComponentToNotify == null)
                {
                    Debug.LogError(TAG + "Component of type: " + _ClassToNotify + " not found on game object: " + animator.gameObject.name);
                }
            }
        }
        /// <summary>
        /// Walks up the transform hierarchy recursively and returns the first component of the type
        /// on this object or its nearest ancestor, or null past the root.
        /// </summary>
        protected Component FindComponent(GameObject go, Type type)
        {
            Component component = go.GetComponent(type);
            if (component != null)
            {
                return component;
            }

            if (go.transform.parent != null)
            {
                return FindComponent(go.transform.parent.gameObject, type);
            }

            return null;
        }
    }
}
