/*
 * ValData holds one value in string, int and float form, kept in step by each setter, plus a
 * one-shot change flag. ValList maps names to ValData objects. Value is an operand: a static Value
 * owns data parsed from its name, while the other kinds are bound by Setup to a shared ValData in
 * one of the tree's lists. Writes through a shared object are then seen by every Value bound to
 * it.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

using UnityEngine;

namespace SmartTree
{
	public class ValData
	{
		/// <summary>
		/// Set by every setter; IsChanged reads it and clears it.
		/// </summary>
		public bool change;
		
		private int valInt;
		
		private float valFlt;

		private string valStr = string.Empty;
		
		public ValData()
		{
		}
		
		public string StrVal
		{
			get { return valStr; }
			// Failed parses give 0. Example: "2.5" gives int 0, because int.TryParse rejects the
			// decimal, and float 2.5; "7" gives 7 and 7.0.
			set
			{
				valStr = value;
				
				if (int.TryParse(valStr, out valInt) == false)
				{
					valInt = 0;
				}
				if (float.TryParse(valStr, NumberStyles.Float, CultureInfo.InvariantCulture, out valFlt) == false)
				{
					valFlt = 0;
				}
				
				change = true;
			}
		}
		
		public int IntVal
		{
			get { return valInt; }
			// Example: 42 gives "42" and 42.0.
			set
			{
				valInt = value;
				
				valStr = valInt.ToString();
				
				valFlt = valInt;
				
				change = true;
			}
		}
		
		public float FltVal
		{
			get{ return valFlt; }
			// The int cast truncates toward zero: -2.7 gives -2 and the string "-2.7".
			set
			{
				valFlt = value;
				
				valStr = valFlt.ToString(CultureInfo.InvariantCulture);
				
				valInt = (int)valFlt;
				
				change = true;
			}
		}
		
		/// <summary>
		/// The first call after a change returns true; later calls return false until the next set.
		/// </summary>
		public bool IsChanged()
		{
			if (change)
			{
				change = false;
				return true;
			}
			
			return false;
		}
	}
	
	public class ValList
	{
		public Dictionary<string, ValData> valmap = new Dictionary<string, ValData>();
		
		public ValList()
		{
		}
		
		/// <summary>
		/// A duplicate key returns false and leaves the existing entry alone.
		/// </summary>
		public bool Add(string key)
		{
			if (valmap.ContainsKey(key) == true)
			{
				return false;
			}
			
			valmap.Add(key, new ValData());
			
			return true;
		}
		
		/// <summary>
		/// Creates the entry if it is missing, otherwise writes into the existing ValData, so
		/// Values already bound to it see the new value.
		/// </summary>
		public void Set(string key, string val)
		{
			if (valmap.ContainsKey(key) == false)
			{
				valmap.Add(key, new ValData());
			}
			
			valmap[key].StrVal = val;
		}
	
		public void Set(string key, int val)
		{
			if (valmap.ContainsKey(key) == false)
			{
				valmap.Add(key, new ValData());
			}
			
			valmap[key].IntVal = val;
		}
		
		public void Set(string key, float val)
		{
			if (valmap.ContainsKey(key) == false)
			{
				valmap.Add(key, new ValData());
			}
			
			valmap[key].FltVal = val;
		}
		
		/// <summary>
		/// Replaces the stored object itself, so Values bound earlier to the old object keep it;
		/// STree uses this to register its system values.
		/// </summary>
		public void Set(string key, ValData data)
		{
			if(valmap.ContainsKey(key))
			{
				valmap.Remove(key);
			}
			valmap.Add(key, data);
		}
		
		/// <summary>
		/// A missing key logs an error and returns null, which makes Value.Setup return false.
		/// </summary>
		public ValData Get(string key)
		{
			if (valmap.ContainsKey(key))
			{
				return valmap[key];
			}
			
			Debug.LogError("ValList: Key [" + key + "] is not found");
			
			return null;
		}
		
		/// <summary>
		/// Only the string form is saved; Load rebuilds the int and float through StrVal.
		/// </summary>
		public void Save(XmlElement elem, XmlDocument doc)
		{
			foreach (string pair in valmap.Keys)
			{
				XmlElement ep = doc.CreateElement("pair");
				
				ep.SetAttribute("key", pair);
				
				ep.SetAttribute("value", valmap[pair].StrVal);
				
				elem.AppendChild(ep);
			}
		}
		
		/// <summary>
		/// A null element is ignored. Pairs go through Set, so existing entries update in place and
		/// a repeated key keeps its last value.
		/// </summary>
		public void Load(XmlElement elem)
		{
			if(elem == null)
				return;
			
			XmlNodeList xp = elem.SelectNodes("pair");
			
			foreach (XmlNode px in xp)
			{
				XmlElement p = px as XmlElement;
				
				this.Set(p.GetAttribute("key"), p.GetAttribute("value"));
			}
		}
	}
	
	public class Value
	{
		/// <summary>
		/// Passed by OpCode.Call to every table function as the type argument.
		/// </summary>
		public ValType valType;
		public DataType dataType;
		public ValData valData;
		
		/// <summary>
		/// Literal text for a static Value, the lookup key for other kinds.
		/// </summary>
		public string name;
		
		/// <summary>
		/// Non-static Values have null data until Setup binds them.
		/// </summary>
		public Value(DataType type)
		{
			dataType = type;
			
			valType = ValType.String;
			
			name = string.Empty;
			
			if (dataType == DataType.Static)
			{
				valData = new ValData();
			}
			else
			{
				valData = null;
			}
		}
		
		public Value(DataType dt, ValType vt)
		{
			dataType = dt;
			
			valType = vt;
			
			name = string.Empty;
			
			if (dataType == DataType.Static)
			{
				valData = new ValData();
			}
			else
			{
				valData = null;
			}
		}
		
		/// <summary>
		/// Used by Operation.Load: the saved text becomes the name, and only a static Value parses
		/// it at once.
		/// </summary>
		public Value(DataType dt, ValType vt, string val)
		{
			dataType = dt;
			
			valType = vt;
			
			name = val;
			
			if (dataType == DataType.Static)
			{
				valData = new ValData();
				valData.StrVal = name;
			}
			else
			{
				valData = null;
			}
		}
		
		public Value(string str)
		{
			valType = ValType.String;
			
			dataType = DataType.Static;
			
			valData = new ValData();
			
			name = str;
			
			valData.StrVal = name;
		}
		
		public Value(int val)
		{
			valType = ValType.Integer;
			
			dataType = DataType.Static;
			
			valData = new ValData();
			
			valData.IntVal = val;
			
			name = valData.StrVal;
		}
		
		public Value(float val)
		{
			valType = ValType.Float;
			
			dataType = DataType.Static;
			
			valData = new ValData();
			
			valData.FltVal = val;
			
			name = valData.StrVal;
		}
		
		/// <summary>
		/// Static: re-parses the name, discarding any value written since. Variable, System and
		/// Enum: share the object found under the name, for example "time" in sysVars. Returns
		/// false when the lookup fails.
		/// </summary>
		public bool Setup(STree tree)
		{
			if (dataType == DataType.Static)
			{
				if (valData == null)
				{
					valData = new ValData();
				}
				valData.StrVal = name;
			}
			else if (dataType == DataType.Variable)
			{
				valData = tree.valVars.Get(name);
			}
			else if (dataType == DataType.System)
			{
				valData = tree.sysVars.Get(name);
			}
			else if(dataType == DataType.Enum)
			{
				valData = tree.valEnums.Get(name);
			}
			
			return (valData != null);
		}
		
		/// <summary>
		/// A static Value saves its current string, which operations may have changed from the
		/// name; other kinds save the name.
		/// </summary>
		public void Save(XmlElement elem)
		{
			elem.SetAttribute("valType", valType.ToString());
			
			elem.SetAttribute("dataType", dataType.ToString());
			
			if (dataType == DataType.Static)
			{
				elem.SetAttribute("value", valData.StrVal);
			}
			else
			{
				elem.SetAttribute("value", name);
			}
		}
		
		/// <summary>
		/// Static data is copied into a new object; other kinds share src's ValData, so both Values
		/// act on the same variable.
		/// </summary>
		public void CopyFrom(Value src)
		{
			valType = src.valType;
			
			dataType = src.dataType;
			
			if (dataType == DataType.Static)
			{
				valData = new ValData();
				
				valData.StrVal = src.valData.StrVal;
				
				name = valData.StrVal;
			}
			else
			{
				name = src.name;
				
				valData = src.valData;
			}
		}
	}
}
