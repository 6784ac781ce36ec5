/*
 * Stores named int, string and int[] values, with keys matched without regard to case. It converts
 * them to and from text lines of the form "type key = value;". Serialize writes the fields in
 * insertion order. Deserialize splits the text on ';' and '=' and maps type names back to Types.
 * It then finds each type's parser by reflection over methods tagged with
 * SimpleDeserializeAttribute, so supporting a new type means adding such a method. Deserializing
 * updates existing keys and adds new ones, leaving other fields in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

/// <summary>
/// Marks a parser method that takes (out T result, string text) and returns bool; Type names the T
/// it handles.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SimpleDeserializeAttribute : System.Attribute
{
	private Type _type;
	
	public SimpleDeserializeAttribute(Type __type)
	{
		_type = __type;
	}
	
	public Type Type { get { return _type;} }
}

[Serializable]
public class SimpleSerializer
{
	private List<Field> _fields = new List<Field>();
	
	public static string InternalToTextType(Type __type)
	{
		// Type.ToString gives full names, so an int array appears as System.Int32[] and becomes
		// int[].
		string t = __type.ToString();
		
		if(t.Contains("System.Int32"))
		{
			return t.Replace("System.Int32", "int");
		}
		else if(t.Contains("System.String"))
		{
			return t.Replace("System.String", "string");
		}
		
		return t;
	}
	
	public static Type TextToInternalType(string __t)
	{
		if(__t.Contains("int"))
		{
			__t = __t.Replace("int", "System.Int32");
		}
		else if(__t.Contains("string"))
		{
			__t = __t.Replace("string", "System.String");
		}
		
		// For example, int[] becomes System.Int32[], which Type.GetType resolves. An unknown name
		// gives null.
		return Type.GetType(__t);
	}
	
	public static bool IsArray(string __t)
	{
		return __t.EndsWith("[]");
	}
	
	public void Write(string __key, int __val)
	{
		// Writing an existing key replaces its value, even with a different type, and keeps the
		// key's position in the output.
		Field f = _fields.Find(delegate (Field o){ return o.key.Equals(__key, StringComparison.InvariantCultureIgnoreCase);} );
		
		if(f == null)
		{
			_fields.Add(new Field(__key, __val));
		}
		else
		{
			f.val = __val;
		}
	}
	
	public void Write(string __key, string __val)
	{
		// The text form has no null, so a null string is kept as the empty string it reads back as.
		__val = __val ?? "";
		Field f = _fields.Find(delegate (Field o){ return o.key.Equals(__key, StringComparison.InvariantCultureIgnoreCase);} );
		
		if(f == null)
		{
			_fields.Add(new Field(__key, __val));
		}
		else
		{
			f.val = __val;
		}
	}
	
	public void Write(string __key, int[] __val, int __lineLength)
	{
		// As with strings, a null array is kept as the empty array it reads back as.
		__val = __val ?? new int[0];
		Field f = _fields.Find(delegate (Field o){ return o.key.Equals(__key, StringComparison.InvariantCultureIgnoreCase);} );
		
		if(f == null)
		{
			_fields.Add(new Field(__key, __val, __lineLength));
		}
		else
		{
			f.val = __val;
			f.meta = __lineLength;
		}
	}
	
	/// <summary>
	/// A key holding another type reads as the default; for example, ReadInt on a string field
	/// returns __default.
	/// </summary>
	public int ReadInt(string __key, int __default)
	{
		Field f = _fields.Find(delegate (Field o){ return o.key.Equals(__key, StringComparison.InvariantCultureIgnoreCase);} );
		
		if((f != null) && (f.val.GetType() == typeof(int)))
		{
			return (int)f.val;
		}
		
		return __default;
	}
	
	public string ReadString(string __key, string __default)
	{
		Field f = _fields.Find(delegate (Field o){ return o.key.Equals(__key, StringComparison.InvariantCultureIgnoreCase);} );
		
		if((f != null) && (f.val.GetType() == typeof(string)))
		{
			return (string)f.val;
		}
		
		return __default;
	}
	
	public int[] ReadArray(string __key)
	{
		Field f = _fields.Find(delegate (Field o){ return o.key.Equals(__key, StringComparison.InvariantCultureIgnoreCase);} );
		
		if((f != null) && (f.val.GetType() == typeof(int[])))
		{
			return (int[])f.val;
		}
		
		// A missing or differently typed key gives a new empty array.
		return new int[0];
	}
	
	public string Serialize()
	{
		StringBuilder sb = new StringBuilder();
		
		for(int i = 0; i < _fields.Count; i++)
		{
			Field f	= _fields[i];
			// Every field holds a value: Write keeps no null, and fields created while deserializing
			// get a value before being added.
			Type t	= f.val.GetType();
			
			sb.Append(InternalToTextType(t));
			sb.Append(' ');
			sb.Append(f.key);
			sb.Append(" = ");
			
			if(t.IsArray)
			{
				// No line length, or 0, means a single line; with lineLength 4, a newline precedes
				// elements 0, 4, 8, and so on.
				int lineLength = Int32.MaxValue;
				if((f.meta != null) && (f.meta.GetType() == typeof(int)) && ((int)f.meta != 0))
				{
					lineLength = (int)f.meta;
				}
				
				Array a = (Array)f.val;
				
				sb.Append('(');
				
				for(int y = 0; y < a.Length; y++)
				{
					if((y % lineLength) == 0)
						sb.Append('\n');
					
					sb.Append(a.GetValue(y).ToString());
					
					if(y < a.Length-1)
					{
						sb.Append(", ");
					}
				}
				
				sb.Append(')');
			}
			else
			{
				sb.Append(f.val.ToString());
			}
			
			sb.Append(';');
			sb.Append('\n');
		}
		
		return sb.ToString();
	}
	
	public void Deserialize(string __buffer)
	{
		// Because the text is split on ';', a string value cannot contain ';'. The value also ends
		// at a second '=' on the line.
		string[] lines = __buffer.Split(';');
		
		for(int i = 0; i < lines.Length; i++)
		{			
			string line = lines[i].Trim();
			
			if(line.Length == 0)
				continue;
			
			string[] declarationAndValue = line.Split('=');
			
			if(declarationAndValue.Length < 2)
			{
				Debug.LogWarning("Invalid variable declaration: " + line);
				continue;
			}
			
			string declaration	= declarationAndValue[0];
			string value		= declarationAndValue[1].Trim();
			
			// Split() with no arguments splits on whitespace, so type and key must be separated by
			// exactly one whitespace character.
			string[] typeAndKey = declaration.Split();
			
			if(typeAndKey.Length < 2)
			{
				Debug.LogWarning("Invalid type declaration: " + line);
				continue;
			}
			
			string		type 	= typeAndKey[0].Trim();
			string		key 	= typeAndKey[1].Trim();
			Type		t		= TextToInternalType(type);
			
			if(t == null)
			{
				Debug.LogWarning("Unable to resolve type: " + type);
				continue;
			}
			
			Field f 			= _fields.Find(delegate (Field o){ return o.key.Equals(key, StringComparison.InvariantCultureIgnoreCase);} );
			Field newField		= null;
			
			// A new field joins the list only after its value is read, so a bad line leaves no
			// empty entry. A bad line for an existing key keeps that key's old value.
			if(f == null)
			{
				newField	= new Field(key, null);
				f			= newField;
			}
			
			if(t.IsArray)
			{
				Type subType = t.GetElementType();
				if(!ReadArray(subType, f, value))
					continue;
			}
			else
			{
				MethodInfo mi = FindReadMethod(t);
				
				if(mi == null)
				{
					Debug.LogWarning("Unable to find read method for type: " + t);
					continue;
				}
				
				object[] args = new object[2] { null, value };

				// Invoke writes the out parameter back into args[0].
				if(!(bool)mi.Invoke(this, args))
					continue;
					
				f.val = args[0];
			}
			
			if(newField != null)
				_fields.Add(newField);
		}
	}
	
	[Serializable]
	private class Field
	{
		public string key;
		public object val;
		public object meta;
		
		public Field(string __key, object __val) : this(__key, __val, null) { }
		
		public Field(string __key, object __val, object __meta)
		{
			key = __key;
			val = __val;
			meta = __meta;
		}
 	}
	
	private MethodInfo FindReadMethod(Type __type)
	{
		MethodInfo mi		= null;
		MethodInfo [] mis	= GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		
		// If several methods are tagged for the same type, the last one seen is used, since the
		// break only leaves the attribute loop.
		foreach(MethodInfo info in mis)
		{
			foreach(object o in info.GetCustomAttributes(typeof(SimpleDeserializeAttribute), true))
			{
				SimpleDeserializeAttribute attr = o as SimpleDeserializeAttribute;
				if(attr.Type == __type)
				{
					mi = info;
					break;
				}				
			}
		}
		
		return mi;
	}

	[SimpleDeserializeAttribute(typeof(int))]
	private bool ReadInt(out int __result, string __value)
	{
		// TryParse accepts surrounding whitespace, so array items such as a newline followed by 7
		// still parse.
		if(Int32.TryParse(__value, out __result))
		{
			return true;
		}
		
		return false;		
	}
	
	[SimpleDeserializeAttribute(typeof(string))]
	private bool ReadString(out string __result, string __value)
	{
		__result = __value;
		return true;
	}
	
	private bool ReadArray(Type __elementType, Field __field, string __value)
	{
		// With no '(' the start index is 0. With no ')' the end index is -1, and the value is
		// rejected. For "(1, 2)" the start is 1 and the end is 5, giving the text 1, 2.
		int startIdx		= __value.IndexOf("(") + 1;
		int endIdx			= __value.IndexOf(")");
		if(endIdx < startIdx)
			return false;
		string subString	= __value.Substring(startIdx, endIdx-startIdx);
		string[] items		= subString.Length == 0 ? new string[0] : subString.Split(',');
		
		// "()" gives no items, so an empty array is refused and reads as a missing key.
		if(items.Length == 0)
			return false;
		
		Array array			= Array.CreateInstance(__elementType, items.Length);
		
		MethodInfo mi		= FindReadMethod(__elementType);
		if(mi == null)
		{
			Debug.LogWarning("Unable to find read method for type: " + __elementType);
			return false;
		}
		
		for(int i = 0; i < items.Length; i++)
		{
			object[] args 	= new object[2] { null, items[i] };
			
			if((bool)mi.Invoke(this, args))
			{
				array.SetValue(args[0], i);
			}
			else
			{
				// An element that fails to parse becomes the type's default, 0 for int, instead of
				// failing the whole array.
				if(__elementType.IsValueType)
					array.SetValue(Activator.CreateInstance(__elementType), i);
				else
					array.SetValue(null, i);
			}
		}
		
		__field.val = array;
		return true;
	}
}
