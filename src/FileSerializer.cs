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

			field.SetValue(p_target, primitive ? ReadPrimitive(token, field.FieldType) : ReadNested(token, field.FieldType));
		}
	}

	private static object ReadPrimitive(JToken p_token, Type p_type)
	{
		if (p_type == typeof(Vector3))
		{
			return new Vector3((float)p_token[0], (float)p_token[1], (float)p_token[2]);
		}

		if (IsList(p_type))
		{
			IList list = (IList)Activator.CreateInstance(p_type);
			Type item_type = p_type.GetGenericArguments()[0];

			foreach (JToken item in p_token)
			{
				list.Add(ReadPrimitive(item, item_type));
			}
			return list;
		}

		return p_token.ToObject(p_type);
	}

	private static object ReadNested(JToken p_token, Type p_type)
	{
		if (IsList(p_type))
		{
			IList list = (IList)Activator.CreateInstance(p_type);
			Type item_type = p_type.GetGenericArguments()[0];

			foreach (JToken item in p_token)
			{
				list.Add(ReadNested(item, item_type));
			}
			return list;
		}

		object result = Activator.CreateInstance(p_type);
		Fill(result, (JObject)p_token);
		return result;
	}

	private static bool IsList(Type p_type)
	{
		return p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>);
	}
}
