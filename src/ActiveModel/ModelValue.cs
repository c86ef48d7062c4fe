/*
 * Holds the last recorded state of one marked field of a BaseModel and writes it as XML. Set
 * records the field's name, its kind taken from the marker attribute and its current value, and
 * for nested models or arrays it also builds their maps. Update compares the field's present value
 * with the stored one, sets the changed flag and recurses into nested maps. GetXml joins an open
 * tag, any nested content and a close tag, in the shapes that BaseModel.SynchronizeNode reads.
 */
using System;
using System.Collections;
using System.Reflection;

namespace ActiveModel
{
	public class ModelValue
	{
		private string name;
		/// <summary>
		/// True when the last Update found a difference; Set clears it.
		/// </summary>
		private bool changed;
		private object value;
		private ModelValueType type;
		
		public ModelValue()
		{
		}

		//-----------------------------------------------------------------------------
		// if we're setting the initial state...
		
		public bool Set(FieldInfo field, BaseModel model)
		{
			System.Type fieldType = GetFieldType(field);
			name = field.Name;
			changed = false;
			value = field.GetValue(model);
			
			// Only the first attribute is compared, so a field whose first attribute is some other
			// type is rejected, as is a field with no attributes at all.
			if (fieldType == typeof(ModelField))
			{
				type = ModelValueType.Value;				
				return true;
			}
			else if (fieldType == typeof(Submodel))
			{
				type = ModelValueType.Model;
				// Nested maps are built now so that later Update calls on them have a baseline.
				BuildModelMap();
				return true;
			}
			else if (fieldType == typeof(ModelArray))
			{
				type = ModelValueType.Array;
				BuildArrayMap();
				return true;
			}
			
			return false;
		}

		//-----------------------------------------------------------------------------

		private void BuildModelMap()
		{
			if (value != null)
			{
				(value as BaseModel).BuildOwnMap();
			}
		}
		
		//-----------------------------------------------------------------------------

		private void BuildArrayMap()
		{
			if (value != null)
			{
				ArrayList l = value as ArrayList;
				
				// The foreach casts every element to BaseModel, so the list may hold only models
				// or nulls.
				foreach(BaseModel m in l)
				{
					if (m != null)
					{
						m.BuildOwnMap();
					}
				}
			}
		}
			
		//-----------------------------------------------------------------------------
		// update instance member values directly without creating entirely new objects.
		// this is faster because it removes a reference which would otherwise become a target of garbage collection...
		
		public void Update(FieldInfo field, BaseModel model)
		{
			object modelValue = field.GetValue(model);
			
			// Scalars are compared by their string form, so 3 then 3 is unchanged and 3 then 4 is
			// changed; the stored value is replaced only on a change.
			if (type == ModelValueType.Value)
			{
				// work out if val differs from previous value...
				SetValueChangedState(modelValue);
				if (changed)
				{
					value = modelValue;
				}
			}
			else if (type == ModelValueType.Model)
			{
				// work out if val differs from previous value...
				SetModelChangedState(modelValue);
				value = modelValue;
				UpdateModelMap();
			}
			else if (type == ModelValueType.Array)
			{
				// work out if val differs from previous value...
				SetArrayChangedState(modelValue);
				value = modelValue;
				UpdateArrayMap();				
			}
		}

		private void SetValueChangedState(object val)
		{
			if (Convert.ToString(val) != Convert.ToString(value))
			{
				changed = true;
			}
			else
			{
				changed = false;
			}
		}

		private void SetModelChangedState(object val)
		{
			if (val == null && value == null)
			{
				changed = false;
			}
			else
			{
				changed = true;
			}
		}
		
		private void SetArrayChangedState(object val)
		{
			if (val == null && value == null)
			{
				changed = false;
			}
			else
			{
				changed = true;
			}
		}
		
		private void UpdateModelMap()
		{
			if (value != null)
			{
				(value as BaseModel).UpdateOwnMap();
			}
		}
		
		private void UpdateArrayMap()
		{
			if (value != null)
			{
				ArrayList l = value as ArrayList;
				
				foreach(BaseModel m in l)
				{
					if (m != null)
					{
						m.UpdateOwnMap();
					}
				}
			}
			
		}
		
		//-----------------------------------------------------------------------------

		public string GetXml(bool full)
		{
			string openTag = OpenTag(full);
			string content = TagContent(full);
			string closeTag = CloseTag(full);
			
			if (type == ModelValueType.Value)
			{
				return openTag+content+closeTag;
			}
			else if (type == ModelValueType.Model)
			{
				if (content != "" || value == null)
				{
					return openTag+content+closeTag;
				}
				else
				{
					return "";
				}
			}
			else if (type == ModelValueType.Array)
			{
				// An empty list is always sent, even with no el children, so that the receiver
				// learns of it.
				if (content != "" || ArrayIsEmpty() || value == null)
				{
					return openTag+content+closeTag;
				}
				else
				{
					return "";
				}
			}			
			
			return "";
		}
		
		private bool ArrayIsEmpty()
		{
			ArrayList l = value as ArrayList;
			
			// if array is empty, always an array update is required to transfer state between client and server...
			
			if (l != null && l.Count == 0)
			{
				return true;
			}
			
			return false;
		}
		
		private string OpenTag(bool full)
		{
			// With full false, an entry unchanged since the last Update produces no tag at all.
			if (!full && !changed)
			{
				return "";
			}
			
			if (type == ModelValueType.Value)
			{
				// SecurityElement.Escape turns quotes, ampersands and angle brackets into entities
				// so that the text cannot break the attribute; the receiving parser turns them
				// back.
				return "<field name=\"" + name + "\" value=\""+System.Security.SecurityElement.Escape(Convert.ToString(value))+"\" />";
			}
			else if (type == ModelValueType.Model)
			{
				if (value == null)
				{
					return "<model name=\"" + name + "\" value=\"null\" />";
				}
				else
				{
					// The runtime type name lets the receiver create the right subclass when its
					// slot is empty.
					return "<model name=\"" + name + "\" type=\""+value.GetType().ToString()+"\" >";
				}
			}
			else if (type == ModelValueType.Array)
			{
				if (value == null)
				{
					return "<array name=\"" + name + "\" value=\"null\" />";
				}
				else
				{
					return "<array name=\"" + name + "\" >";
				}
			}
			
			return "";
		}
		
		private string TagContent(bool full)
		{
			if (type == ModelValueType.Value)
			{
				return "";
			}
			else if (type == ModelValueType.Model)
			{
				return GetModelUpdates(full);
			}
			else if (type == ModelValueType.Array)
			{
				return GetArrayUpdates(full);
			}
			
			return "";
		}
		
		private string GetModelUpdates(bool full)
		{
			if (value == null)
			{
				return "";
			}
			else
			{
				BaseModel m = value as BaseModel;
				return m.GetUpdates(full);
			}
		}

		private string GetArrayUpdates(bool full)
		{
			if (value == null)
			{
				return "";
			}
			
			string s = "";
			
			ArrayList l = value as ArrayList;
					
			for(int i = 0; i < l.Count; i++)
			{
				// An element that is not a BaseModel becomes null through the cast and is written
				// like a null entry.
				BaseModel o = l[i] as BaseModel;
				
				if (o == null)
				{
					// Null elements are written on every call, whether full or not.
					s += "<el i=\"" + i.ToString() + "\" value=\"null\" />";
				}
				else
				{
					string u = o.GetUpdates(full);
					
					// A model element with nothing to report is left out entirely, which is why
					// the receiver pads by the last index instead of counting children.
					if (u != "")
					{
						s += "<el i=\"" + i.ToString() + "\" type=\"" + o.GetType().ToString() + "\">" + u + "</el>";
					}
				}
			}
		
			return s;
		}
		
		private string CloseTag(bool full)
		{
			if (type == ModelValueType.Value)
			{
				return "";
			}
			else if (type == ModelValueType.Model)
			{
				if (value == null)
				{
					return "";
				}
				else
				{
					return "</model>";
				}
			}
			else if (type == ModelValueType.Array)
			{
				if (value == null)
				{
					return "";
				}
				else
				{
					return "</array>";
				}
			}
			
			return "";
		}
		
		//-----------------------------------------------------------------------------

		private System.Type GetFieldType(FieldInfo field)
		{
			// bit of a cheat... returns the type of the first attribute on the field - expected to be ModelField, Submodel or ModelArray...
			
			object[] memberAttributes = field.GetCustomAttributes(true);

			foreach(object o in memberAttributes)
			{
				return o.GetType();
			}
			
			// Reached only when the field has no attributes; Set then rejects the field.
			return null;
		}
	}
}
