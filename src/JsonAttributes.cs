using System;

/// <summary>
/// Marks a field that FileSerializer reads as a plain value: a number, a bool, a string, a Vector3
/// written [x, y, z], or a list of those.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class JsonPrimitiveAttribute : Attribute
{
}

/// <summary>
/// Marks a field that FileSerializer reads as an object, or a list of objects, whose own marked
/// fields are read in turn.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class JsonNestedAttribute : Attribute
{
}
