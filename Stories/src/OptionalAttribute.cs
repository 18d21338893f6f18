using UnityEngine; 
using Newtonsoft.Json;
# if UNITY_EDITOR
using UnityEditor; 
#endif

/// <summary>
/// Attribute to make target property optional
/// </summary>
public class OptionalAttribute : PropertyAttribute
{
	public string fieldName;
	public object value;
	public Condition condition;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="fieldName">Name of field that controls optional state</param>
	/// <param name="value">Condition to check</param>
	/// <param name="condition">Condition type</param>
	public OptionalAttribute(string fieldName, object value, Condition condition = Condition.EQUAL)
	{
		this.fieldName = fieldName;
		this.value = value;
		this.condition = condition;
	}

	/// <summary>
	/// Type of condition to check
	/// </summary>
	public enum Condition
	{
		EQUAL,
		NOT_EQUAL
	}
}
