/*
 * A tutorial step that adds no behaviour to the base action.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionEnd : TutorialActionBase
	{
		private const string TAG =  "TutorialActionEnd: ";
	}
}
