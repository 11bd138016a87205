/*
 * Serializable wrappers around a single T[], so that Unity can store and show arrays of arrays as
 * fields such as StringArrayWrapper[], which it won't serialize as T[][]. ArrayWrapperBase adds
 * Count and Length, which report 0 for a null _Data, plus Get, Find and ForEach.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our
{
[System.Serializable]
public class StringArrayWrapper : ArrayWrapperBase<string>
{
}

[System.Serializable]
public class BoolArrayWrapper : ArrayWrapperBase<bool>
{
}

[Serializable]
public class IntArrayWrapper : ArrayWrapperBase<int>
{
}

[Serializable]
public class FloatArrayWrapper : ArrayWrapperBase<float>
{
}

[Serializable]
public class GameObjectArrayWrapper : ArrayWrapperBase<GameObject>
{
}

[Serializable]
public class TransformArrayWrapper : ArrayWrapperBase<Transform>
{
}

[Serializable]
public class RectTransformArrayWrapper : ArrayWrapperBase<RectTransform>
{
}

[Serializable]
public class Vector2ArrayWrapper : ArrayWrapperBase<Vector2>
{
}

[Serializable]
public class Vector3ArrayWrapper : ArrayWrapperBase<Vector3>
{
}

[Serializable]
public class ColorArraytWrapper : ArrayWrapperBase<Color>
{
}

[Serializable]
public class SpriteArrayWrapper : ArrayWrapperBase<Sprite>
{
}

[System.Serializable]
public class ArrayWrapperBase<T>
{
[SerializeField]
[FormerlySerializedAs("_Strings")]
[FormerlySerializedAs("data")]
public T[] _Data;

////////////////////////////////////////////////////////////////////////////////
public int Count
{
	get
	{
		return _Data != null ? _Data.Length : 0;
	}
}

public int Length
{
	get
	{
		return _Data != null ? _Data.Length : 0;
	}
}

public T this[int index]
{
	get
	{
		return Get(index);
	}
	set
	{
		// Unlike the getter, this writes straight to _Data, so the array must exist and the index
		// must be in range.
		_Data[index] = value;
	}
}

////////////////////////////////////////////////////////////////////////////////
public T Get(int index)
{
	// Reads that IsValidIndex rejects yield default(T), e.g. null for Sprite or 0 for int.
	return _Data.IsValidIndex(index) ? _Data[index] : default(T);
}

public T Find(Predicate<T> match)
{
	return _Data.Find<T>(match);
}

public void ForEach(Action<T> action)
{
	for (int cIdx = 0; cIdx < Count; cIdx++)
	{
		action(Get(cIdx));
	}
}
}
}
