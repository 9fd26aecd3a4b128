using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Reads the level files. A file is a JSON object whose keys are the names of the fields marked
/// [JsonPrimitive] or [JsonNested]; other fields and unknown keys are ignored. A marked list that
/// the file leaves out is set empty, other missing fields keep their default.
/// </summary>
public static class FileSerializer
{
	/// <summary>
	/// Loads "p_path" through Resources (a TextAsset) into a new T.
	/// </summary>
	public static T LoadFromBuild<T>(string p_path) where T : new()
	{
		TextAsset asset = Resources.Load(p_path) as TextAsset;

		if (asset == null)
		{
			Debug.LogError("FileSerializer: no level file " + p_path);
			return default(T);
		}

		T result = new T();
		Fill(result, JObject.Parse(asset.text));

		Debug.Log("FileSerializer: loaded " + p_path + " as " + typeof(T).Name);
		return result;
	}

	private static void Fill(object p_target, JObject p_json)
	{
		foreach (FieldInfo field in p_target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			bool primitive = field.IsDefined(typeof(JsonPrimitiveAttribute), true);
			bool nested = field.IsDefined(typeof(JsonNestedAttribute), true);

			if (!primitive && !nested)
			{
				continue;
			}

			JToken token = p_json[field.Name];

			if (token == null || token.Type == JTokenType.Null)
			{
				if (IsList(field.FieldType) && field.GetValue(p_target) == null)
				{
					field.SetValue(p_target, Activator.CreateInstance(field.FieldType));
				}
				continue;
			}

			field.SetValue(p_target, Read(token, field.FieldType, primitive));
		}
	}

	/// <summary>
	/// A [JsonPrimitive] value (number, bool, string, Vector3 as [x, y, z]) or a [JsonNested] object,
	/// or a list of either.
	/// </summary>
	private static object Read(JToken p_token, Type p_type, bool p_primitive)
	{
		if (IsList(p_type))
		{
			IList list = (IList)Activator.CreateInstance(p_type);
			Type item_type = p_type.GetGenericArguments()[0];

			foreach (JToken item in p_token)
			{
				list.Add(Read(item, item_type, p_primitive));
			}
			return list;
		}

		if (!p_primitive)
		{
			object result = Activator.CreateInstance(p_type);
			Fill(result, (JObject)p_token);
			return result;
		}

		if (p_type == typeof(Vector3))
		{
			return new Vector3((float)p_token[0], (float)p_token[1], (float)p_token[2]);
		}

		return p_token.ToObject(p_type);
	}

	private static bool IsList(Type p_type)
	{
		return p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>);
	}
}
