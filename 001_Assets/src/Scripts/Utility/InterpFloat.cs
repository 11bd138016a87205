/*
 * Moves a stored value toward a target at a fixed rate each time Get is called, timed by
 * Time.timeSinceLevelLoad.
 */
using UnityEngine;

public class InterpFloat
{
	private float _Value 		= 0.0f;
	private float _TargetValue 	= 0.0f;
	private float _Time 		= 0.0f;
	private float _InterpTime 	= 0.0f;
	
    public InterpFloat(float initValue, float interpTime)
	{
		_Value 		= initValue;
		_TargetValue= initValue;
		_Time		= 0.0f;
		_InterpTime = interpTime;
	}
    public InterpFloat(float initValue, float interpTime, float currentTime)
	{
		_Value 		= initValue;
		_TargetValue= initValue;
		_Time		= currentTime;
		_InterpTime = interpTime;
	}

    public void Set(float value)
	{
		_TargetValue = value;
	}
    
    public float Get()
	{
		float diff = Mathf.Abs(_TargetValue - _Value);
		if (diff > 0.0f) {
			float finishTime = diff * _InterpTime;
			float timePassed = Time.timeSinceLevelLoad - _Time;
			// finishTime is diff * _InterpTime, so the value moves at 1 / _InterpTime units per
			// second: going from 0 toward 10 with _InterpTime 0.1, a Get 0.25 s after the previous
			// one gives 2.5.
			_Value = Mathf.Lerp(_Value, _TargetValue, timePassed >= finishTime ? 1.0f : timePassed / finishTime);
		}
		_Time = Time.timeSinceLevelLoad;
		
		return _Value;
	}
}
