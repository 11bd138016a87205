/*
 * Broadcasts a method name to every GameObject in _Receivers through SendMessage;
 * DontRequireReceiver lets receivers that lack the method ignore the call without an error.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
public class SimpleAnimatorProxy : MonoBehaviour
{
private const string TAG = "SimpleAnimatorProxy: ";

[SerializeField]
protected List<GameObject> _Receivers = new List<GameObject>();

////////////////////////////////////////////////////////////////////////////////
public void SimpleAnimatorEvent(string methodName)
{
	for (int rIdx = 0; rIdx < _Receivers.Count; rIdx++)
	{
		_Receivers[rIdx].SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
	}
}
}
}
