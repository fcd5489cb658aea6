/*
 * Adds Unity vector helpers to the real-time RTData packet. Each setter stores a Vector2, Vector3
 * or Vector4 as an RTVector at the given index and returns the same RTData for chaining. Each
 * getter reads it back, giving null when that index holds no vector.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.RT;

public static class RTDataExtensions
{
public static RTData SetVector2(this RTData data, uint index, Vector2 vector2)
{
	data.SetRTVector(index, new RTVector(vector2.x, vector2.y));
	return data;
}

public static Vector2? GetVector2(this RTData data, uint index)
{
	// Only x and y are read, so a stored three- or four-component vector also comes back as a
	// Vector2.
	if (data.GetRTVector(index) != null)
	{
		var val = data.GetRTVector(index).Value;
		return new Vector2(val.x.Value, val.y.Value);
	}
	else
	{
		return null;
	}
}
public static RTData SetVector3(this RTData data, uint index, Vector3 vector3)
{
	data.SetRTVector(index, new RTVector(vector3.x, vector3.y, vector3.z));
	return data;
}

public static Vector3? GetVector3(this RTData data, uint index)
{
	if (data.GetRTVector(index) != null)
	{
		var val = data.GetRTVector(index).Value;
		// A two-component vector has no z, so this yields null instead of a Vector3.
		if(val.z == null){return null;}
		return new Vector3(val.x.Value, val.y.Value, val.z.Value);
	}
	else
	{
		return null;
	}
}
public static RTData SetVector4(this RTData data, uint index, Vector4 vector4)
{
	data.SetRTVector(index, new RTVector(vector4.x, vector4.y, vector4.z,vector4.w));
	return data;
}

public static Vector4? GetVector4(this RTData data, uint index)
{
	if (data.GetRTVector(index) != null)
	{
		var val = data.GetRTVector(index).Value;
		if(val.w == null){return null;}
		return new Vector4(val.x.Value, val.y.Value, val.z.Value,val.w.Value);
	}
	else
	{
		return null;
	}
}
}
