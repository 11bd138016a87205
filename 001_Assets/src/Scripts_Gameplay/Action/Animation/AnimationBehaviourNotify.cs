/*
 * On entering or leaving an animator state, sends a configured message to a component of a
 * configured type. The component is looked up on the animator's object and then on its ancestors.
 * The type is resolved from its name on first use and cached. Empty settings, or a name that does
 * not resolve, make the callback do nothing.
 */
using UnityEngine;

public class AnimationBehaviourNotify : StateMachineBehaviour
{
    [SerializeField]
    protected string _ClassToNotify;
    [SerializeField]
    protected string _OnEnterMessage;
    [SerializeField]
    protected string _OnExitMessage;

    System.Type _ClassToNotifyType;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_ClassToNotify == null || _ClassToNotify.Length == 0 || _OnEnterMessage == null || _OnEnterMessage.Length == 0) 
        {
            return;
        }

        if(_ClassToNotifyType == null) 
        {
            // Type.GetType with a plain name searches only the calling assembly and mscorlib, so
            // types elsewhere need an assembly-qualified name. A failed lookup is not cached and
            // is retried on every state change.
            _ClassToNotifyType = System.Type.GetType(_ClassToNotify);
            if(_ClassToNotifyType == null) 
            {
                return;
            }
        }

        Component comp = FindComponent(animator.gameObject, _ClassToNotifyType);
		if (comp) 
        {
            // SendMessage goes to every MonoBehaviour on the found component's GameObject, not
            // only to the found component.
            comp.SendMessage(_OnEnterMessage);
		}
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_ClassToNotify == null || _ClassToNotify.Length == 0 || _OnExitMessage == null || _OnExitMessage.Length == 0) 
        {
            return;
        }

        if(_ClassToNotifyType == null) 
        {
            _ClassToNotifyType = System.Type.GetType(_ClassToNotify);
            if(_ClassToNotifyType == null) 
            {
                return;
            }
        }

        Component comp = FindComponent(animator.gameObject, _ClassToNotifyType);
		if (comp) 
        {
            comp.SendMessage(_OnExitMessage);
		}
    }

    /// <summary>
    /// Walks up the parent chain recursively and returns the first component of the type, or null
    /// once the root has none.
    /// </summary>
    protected Component FindComponent(GameObject go, System.Type type)
    {
        Component comp = go.GetComponent(type);
        if(comp != null) 
        {
            return comp;
        }

        if(go.transform.parent != null) 
        {
            return FindComponent(go.transform.parent.gameObject, type);
        }

        return null;
    }
}
