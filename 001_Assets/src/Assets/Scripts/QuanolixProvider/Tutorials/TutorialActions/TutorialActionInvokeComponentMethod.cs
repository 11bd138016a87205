/*
 * A tutorial step that calls an inspector-chosen method on a scene object. Soldiers, covers,
 * turrets and power generators are found by name in their manager, and the method is invoked
 * through reflection with all configured parameters. Any other object is located with
 * GameObject.Find and receives the method name through SendMessage with at most one parameter.
 */
using UnityEngine;
using System.Reflection;
using System;
using Quanolix.Utility;
using System.Collections.Generic;

namespace Our
{
	public class TutorialActionInvokeComponentMethod : TutorialActionBase
	{
		private const string TAG = "TutorialActionInvokeComponentMethod: ";
		
		/// <summary>
		/// Unity stores enum fields by their value, so reordering these entries changes what
		/// existing serialized settings select.
		/// </summary>
		[Serializable]
		public enum ComponentType
		{
			Soldier,
			Cover,
			Turret,
			PowerGenerator,
			Other
		}

		[Serializable]
		public enum MethodParamType
		{
			_int,
			_float,
			_bool,
			_string
		}
		
		[Serializable]
		public class MethodParam
		{
			public MethodParamType _ParamType;	
			public int _IntVal;	
			public float _FloatVal;
			public bool _BoolVal;
			public string _StringVal;
		}

		[SerializeField]
		protected string _ObjectName;
		[SerializeField]
		protected ComponentType _ComponentType;
		[SerializeField]
		protected string _MethodName;
		[SerializeField]
		protected List<MethodParam> _MethodParameters;

		/// <summary>
		/// Runs once and reports success even when the object or method is not found; those cases
		/// only log an error.
		/// </summary>
		private void Start()
		{
			if(_ComponentType == ComponentType.Soldier)
			{
				Soldier soldier = FindSoldier(_ObjectName);
				if(soldier != null)
				{
					ExecuteMethod(soldier);
				}
			}
			else if(_ComponentType == ComponentType.Cover)
			{
				Cover cover = FindCover(_ObjectName);
				if(cover != null)
				{
					ExecuteMethod(cover);
				}
			}
			else if(_ComponentType == ComponentType.Turret)
			{
				TurretBase tb = FindTurret(_ObjectName);
				if(tb != null)
				{
					ExecuteMethod(tb);
				}
			}
			else if(_ComponentType == ComponentType.PowerGenerator)
			{
				PowerGeneratorBase pg = FindPowerGenerator(_ObjectName);
				if(pg != null)
				{
					ExecuteMethod(pg);
				}
			}
			else if(_ComponentType == ComponentType.Other)
			{	
				GameObject go = GameObject.Find(_ObjectName);
				if(go != null)
				{
					ExecuteSendMessage(go, _MethodName);
				}
				else
				{
					Debug.LogError("TutorialActionInvokeComponentMethod: GameObject with such a name doesn't exist!");
				}
			}
			SetState(ActionState.Succeeded);
		}

		/// <summary>
		/// Looks up a public method with this name on the runtime type and passes the parameters
		/// boxed in list order. Their count and types must match the signature for Invoke to
		/// succeed, e.g. [_int 3, _bool true] is passed as {3, true}.
		/// </summary>
		private void ExecuteMethod<T>(T c) where T : MonoBehaviour
		{
			Type type = c.GetType();
			MethodInfo mi = type.GetMethod(_MethodName);
			if(mi == null)
			{
				Debug.LogError("TutorialActionInvokeComponentMethod: Requestde method to invoke: " + _MethodName + " doesn't exist!");
				return;
			}
			object[] paramsToPass = new object[_MethodParameters.Count];
			for(int i = 0; i < _MethodParameters.Count; ++i)
			{
				MethodParam mp = _MethodParameters[i];
				if(mp._ParamType == MethodParamType._int)
				{
					paramsToPass[i] = mp._IntVal;
				}
				else if(mp._ParamType == MethodParamType._float)
				{
					paramsToPass[i] = mp._FloatVal;
				}
				else if(mp._ParamType == MethodParamType._bool)
				{
					paramsToPass[i] = mp._BoolVal;
				}
				else if(mp._ParamType == MethodParamType._string)
				{
					paramsToPass[i] = mp._StringVal;
				}
			}

			mi.Invoke(c, paramsToPass);
		}
		/// <summary>
		/// SendMessage carries at most one argument, so only the first parameter is used, and null
		/// is sent when the list is empty.
		/// </summary>
		private void ExecuteSendMessage(GameObject go, string methodName)
		{
			object paramToPass = null;
			if(_MethodParameters.Count > 0)
			{
				MethodParam mp = _MethodParameters[0];
				if(mp._ParamType == MethodParamType._int)
				{
					paramToPass = mp._IntVal;
				}
				else if(mp._ParamType == MethodParamType._float)
				{
					paramToPass = mp._FloatVal;
				}
				else if(mp._ParamType == MethodParamType._bool)
				{
					paramToPass = mp._BoolVal;
				}
				else if(mp._ParamType == MethodParamType._string)
				{
					paramToPass = mp._StringVal;
				}
			}
			go.SendMessage(methodName, paramToPass);
		}
		/// <summary>
		/// Each finder compares GameObject names in its manager's list, returns the first match,
		/// and otherwise logs an error and returns null.
		/// </summary>
		private Soldier FindSoldier(string gameObjectName)
		{
			foreach(Soldier s in GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
			{
				if(s.name == gameObjectName)
				{
					return s;
				}
			}
			Debug.LogError("TutorialActionInvokeComponentMethod: Counldn't find soldier: " + gameObjectName + " method invoke failed!");
			return null;

		}
		private Cover FindCover(string gameObjectName)
		{
			foreach(Cover c in GameObjectManager<Cover, CoverManager>.Get().AllCovers)
			{
				if(c.name == gameObjectName)
				{
					return c;
				}
			}
			Debug.LogError("TutorialActionInvokeComponentMethod: Counldn't find cover: " + gameObjectName + " method invoke failed!");
			return null;

		}
		private TurretBase FindTurret(string gameObjectName)
		{
			foreach(TurretBase tb in GameObjectManager<TurretBase, TurretManager>.Get().AllTurrets)
			{
				if(tb.name == gameObjectName)
				{
					return tb;
				}
			}
			Debug.LogError("TutorialActionInvokeComponentMethod: Counldn't find turret: " + gameObjectName + " method invoke failed!");
			return null;

		}
		private PowerGeneratorBase FindPowerGenerator(string gameObjectName)
		{
			foreach(PowerGeneratorBase c in GameObjectManager<PowerGeneratorBase, PowerGeneratorManager>.Get().AllPowerGenerators)
			{
				if(c.name == gameObjectName)
				{
					return c;
				}
			}
			Debug.LogError("TutorialActionInvokeComponentMethod: Counldn't find generator: " + gameObjectName + " method invoke failed!");
			return null;

		}
	}
}
