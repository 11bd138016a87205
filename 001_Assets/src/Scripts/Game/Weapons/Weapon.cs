/*
 * Abstract base for weapon components that provides an overridable log tag and a way to mount the
 * weapon onto a parent object.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    //
    //	DEBUG
    /////////////////////////////////////////

    protected virtual string TAG()
    {
        return "Weapon: ";
    }


    //
    //	ATTACHING
    /////////////////////////////////////////

    public void AttachToObject(GameObject parent)
    {
        // Local position and rotation are reset after parenting so the weapon sits at the parent's
        // origin, and then it is activated.
        transform.parent = parent.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        gameObject.SetActive(true);
    }

}
