/*
 * Turns model objects into XML fragments and applies such fragments back onto live objects, using
 * reflection over the instance fields marked with the three attributes declared here. On the
 * sending side, StartTracking snapshots the marked fields into a map of ModelValue entries and
 * EndTracking refreshes them and flags what changed. GetXml(false) then emits only the changed
 * entries inside a root element that names the concrete type, while GetXml(true) emits them all.
 * On the receiving side, CreateFromXml resolves and creates the named type, and Synchronize
 * applies field, model and array nodes, reusing or creating nested models. The type resolvers are
 * static and shared by every model.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using NetworkedCombatEngine.Common;

namespace ActiveModel
{
	/// <summary>
	/// Marks a field sent as a field node holding its value as text; on receipt only int, long,
	/// float, double, bool and string fields are written back.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Field, Inherited=true, AllowMultiple=false)]
	public class ModelField : System.Attribute
	{
		public ModelField() {}
	}

	/// <summary>
	/// Marks a field holding a nested BaseModel or null, sent as a model node wrapping that model's
	/// own entries.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Field, Inherited=true, AllowMultiple=false)]
	public class Submodel : System.Attribute
	{
		public Submodel() {}
	}

	/// <summary>
	/// Marks an ArrayList field of BaseModel elements or nulls, sent as an array node with one el
	/// child per element sent.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Field, Inherited=true, AllowMultiple=false)]
	public class ModelArray : System.Attribute
	{
		public ModelArray() {}
	}

	//-----------------------------------------------------------------------------

	public class BaseModel : IActiveModel
	{
		/// <summary>
		/// Snapshot of the marked fields keyed by field name; it stays null until BuildOwnMap runs,
		/// and while it is null GetUpdates sends full output.
		/// </summary>
		private Hashtable map;
		
		//-----------------------------------------------------------------------------
		private static ITypeResolver typeResolver;

		public BaseModel()
		{
		}
		
		//-----------------------------------------------------------------------------
		static ArrayList extraTypeResolvers = new ArrayList();
		public static BaseModel CreateFromXml(string xmlText)
		{
			// create xml doc out of text...
			XmlDocument xmlDoc = new XmlDocument();
			// Stops the parser from fetching external resources such as DTDs referenced by the
			// incoming text.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlText);
			
			// select root node - this'll have the type attribute specifying what exactly the client should instantiate...
			XmlNode root = xmlDoc.SelectSingleNode("//root");
			
			// create an instance of whatever is specified in the type attr
			string typeName = root.Attributes.GetNamedItem("type").Value;
			// Null when the type cannot be resolved or is not a BaseModel; null is then returned
			// without any synchronisation.
			BaseModel model = CreateInstanceOfType(typeName);
			
			if (model != null)
			{
				// Fills the fresh instance from the same text and then runs its
				// AfterSynchronization hook.
				model.Synchronize(xmlText);
			}
			
			return model;
		}
		
		private static BaseModel CreateInstanceOfType(string stype)
		{
			// try regular type resolution
			Type classType = Type.GetType(stype);
			
			// that failed, use our own NCE specific resolver...
			if (classType == null)
			{
				// Reached only when Type.GetType returns null; TypeResolver must be set by then,
				// because it is called without a null check.
				classType = TypeResolver.ResolveType(stype);
			}
			
			// even that failed, use all returned by our expanded way...
			if (classType == null)
			{
				foreach(ITypeResolver resolver in extraTypeResolvers)
				{
					classType = resolver.ResolveType(stype);
					// A resolver that returns a non-model type does not end the search; the next
					// resolver is tried.
					if (classType != null && typeof(BaseModel).IsAssignableFrom(classType))
					{
						// got it! make the class, return it and return!
						return Activator.CreateInstance(classType) as BaseModel;
					}
				}
				
				// if you get this message - you've got troubles ahoy, mate!
				System.Console.WriteLine("Critical error: BaseModel wasn't unable to resolve type "+stype);
				
				return null;
			}
			
			// if we actually resolved it, return it - only a model is made out of the received type...
			if (!typeof(BaseModel).IsAssignableFrom(classType))
			{
				return null;
			}
			// Activator.CreateInstance needs a public parameterless constructor on the resolved
			// type.
			return Activator.CreateInstance(classType) as BaseModel;
		}

		//-----------------------------------------------------------------------------

		public string GetXml(bool full)
		{
			// Example: with a map built and only an int field count changed before EndTracking,
			// GetXml(false) yields the root element wrapping a single field node whose value is
			// the new count.
			return OpenRoot()+GetUpdates(full)+CloseRoot();
		}
		
		private string OpenRoot()
		{
			// The runtime type's full name is written here, and CreateInstanceOfType resolves it
			// on the receiving side.
			return "<root type=\"" + this.GetType().ToString() + "\">";
		}
		
		private string CloseRoot()
		{
			return "</root>";
		}
		
		//-----------------------------------------------------------------------------
		// for clarity we'll store a single type resolver for this class. but we also support an extensible type resolver mechanism thru which
		// other resolvers can be added (physics resolver, for example, is separate from the rest of the engine)

		public static ITypeResolver TypeResolver
		{
			get { return typeResolver; }
			set { typeResolver = value; }
		}
		
		public static ArrayList ExtraTypeResolvers
		{
			get { return extraTypeResolvers; }
			set { extraTypeResolvers = value; }
		}
		//-----------------------------------------------------------------------------

		private string MapToXml(Hashtable m, bool full)
		{
			string xml = "";
			
			// Hashtable key order is unspecified, so entry order in the output can vary; the
			// receiver matches entries by name, not by position.
			foreach(string key in m.Keys)
			{
				ModelValue val = m[key] as ModelValue;
				xml += val.GetXml(full);
			}
			
			return xml;
		}
		//-----------------------------------------------------------------------------

		public string GetUpdates(bool full)
		{
			if (map != null)
			{
				return MapToXml(map, full);
			}
			else
			{
				Hashtable m = BuildMap();
				return MapToXml(m, true); // if there's no map, we haven't checked to see if we've got a map for the class, so we'd better use the full params...
			}
		}
		
		//-----------------------------------------------------------------------------

		private Hashtable BuildMap()
		{
			// Public and private instance fields are scanned, but only those with one of the
			// marker attributes enter the map, since ModelValue.Set returns false for the rest.
			// Private fields declared in base classes are not returned by GetFields and so are
			// never tracked.
			FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			
			Hashtable m = new Hashtable();
			foreach(FieldInfo field in fields)
			{
				ModelValue val = new ModelValue();
				
				if (val.Set(field, this))
				{
					m[field.Name] = val;
				}
			}
			
			return m;
		}

		//-----------------------------------------------------------------------------

		// update the fields in the map using the current values stored in the object's own fields...

		private void UpdateMap()
		{
			// Without an earlier BuildOwnMap there is no baseline to compare against, so nothing
			// is updated.
			if (map == null)
			{
				return;
			}
			
			FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			
			foreach(FieldInfo field in fields)
			{
				// Only fields already in the map are refreshed; marked fields are never added to
				// the map here.
				if (map[field.Name] != null)
				{
					ModelValue val = map[field.Name] as ModelValue;
					val.Update(field, this);
				}
			}
		}
		
		//-----------------------------------------------------------------------------
		
		public void BuildOwnMap()
		{
			map = BuildMap();
		}

		//-----------------------------------------------------------------------------
		
		public void UpdateOwnMap()
		{
			UpdateMap();
		}
		
		//-----------------------------------------------------------------------------
		
		public void StartTracking()
		{
			// Records the current values as the baseline, with every changed flag cleared; a later
			// EndTracking marks what differs from it.
			BuildOwnMap();
		}
		
		//-----------------------------------------------------------------------------
		
		public void EndTracking()
		{
			UpdateOwnMap();
		}

		//-----------------------------------------------------------------------------
		
		public void Synchronize(string xml)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xml);
			XmlNode root = xmlDoc.SelectSingleNode("//root");

			// Fields are applied before AfterSynchronization so that subclass hooks see the new
			// values.
			SynchronizeNode(root);
			
			AfterSynchronization();
		}

		/// <summary>
		/// Used by subclasses - called when this object has been synchronized.
		/// </summary>
		
		protected virtual void AfterSynchronization()
		{
		}
		
		//-----------------------------------------------------------------------------
		
		public void SynchronizeNode(XmlNode node)
		{		
			// Only direct children are read here; nested models are handled recursively through
			// SetModelValue.
			XmlNodeList fieldNodes = node.SelectNodes("./field");
			System.Type classType = this.GetType();
			
			foreach (XmlNode fieldNode in fieldNodes)
			{				
				// get the appropriate fieldnode
				FieldInfo field = classType.GetField(fieldNode.Attributes["name"].Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				// Names not found on this class are skipped, so unknown entries do not stop the
				// rest from being applied.
				if (field != null)
				{
					SetFieldValue(field, fieldNode.Attributes["value"].Value);
				}
			}
			
			XmlNodeList modelNodes = node.SelectNodes("./model");
			
			foreach(XmlNode modelNode in modelNodes)
			{	
				FieldInfo field = classType.GetField(modelNode.Attributes["name"].Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
				{
					SetModelValue(field, modelNode);
				}
			}

			XmlNodeList arrayNodes = node.SelectNodes("./array");
			
			foreach(XmlNode arrayNode in arrayNodes)
			{	
				FieldInfo field = classType.GetField(arrayNode.Attributes["name"].Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
				{
					SetArrayValue(field, arrayNode);
				}
			}
		}
		
		//-----------------------------------------------------------------------------

		private void SetFieldValue(FieldInfo field, string value)
		{
			System.Type type = field.FieldType;
			
			// A field of any other type is left untouched.
			if (type == typeof(int))
			{
				field.SetValue(this, Convert.ToInt32(value));
			}
			else if (type == typeof(long))
			{
				field.SetValue(this, Convert.ToInt64(value));
			}
			else if (type == typeof(float))
			{
				field.SetValue(this, Convert.ToSingle(value));
			}
			else if (type == typeof(double))
			{
				field.SetValue(this, Convert.ToDouble(value));
			}
			else if (type == typeof(bool))
			{
				// Convert.ToString on the sending side writes True or False, which
				// Convert.ToBoolean reads back.
				field.SetValue(this, Convert.ToBoolean(value));
			}
			else if (type == typeof(string))
			{
				field.SetValue(this, value);
			}
		}
		
		//-----------------------------------------------------------------------------
		
		private BaseModel InternalSetModelValue(XmlNode node, object oldValue)
		{
			// A value of "null" means the sender's reference was null, so the slot is cleared
			// instead of synchronised.
			if (node.Attributes["value"] != null && node.Attributes["value"].Value == "null")
			{
				return null;
			}
			
			BaseModel o = null;
			
			// An existing object is updated in place and keeps its identity; a new one is created
			// from the type attribute only when the slot is empty.
			if (oldValue == null)
			{
				string type = node.Attributes["type"].Value;
				o = CreateInstanceOfType(type);
			}
			else
			{
				o = oldValue as BaseModel;
			}
			
			if (o != null)
			{
				o.SynchronizeNode(node);
			}
			return o;
		}

		private void SetModelValue(FieldInfo field, XmlNode node)
		{
			field.SetValue(this, InternalSetModelValue(node, field.GetValue(this)));
		}
		
		//-----------------------------------------------------------------------------

		private void SetArrayValue(FieldInfo field, XmlNode node)
		{
			if (node.Attributes["value"] != null && node.Attributes["value"].Value == "null")
			{
				field.SetValue(this, null);
			}
			else
			{
				ArrayList list;

				object oldValue = field.GetValue(this);
					
				if (oldValue == null)
				{
					list = new ArrayList();
				}
				else
				{
					list = oldValue as ArrayList;
				}
				
				// An array node with no children leaves the existing list's length and contents as
				// they are.
				if (node.ChildNodes.Count > 0)
				{					
					XmlNode last = node.ChildNodes.Item(node.ChildNodes.Count-1);
					
					// The last child is taken to hold the highest index, because GetArrayUpdates
					// writes elements in ascending order.
					int lastIndex = Convert.ToInt32((last.Attributes["i"].Value));

					// Example: a list of 3 with a last index of 5 gives a count of 3, padding the
					// list to length 6 so that indices 0 to 5 exist. When the list is already long
					// enough, the count is zero or negative and nothing is added, and the list is
					// never shortened.
					int count = lastIndex - list.Count + 1;
					
					for(int i = 0; i < count; i++)
					{
						list.Add(null);
					}
					
					for(int i = 0; i < node.ChildNodes.Count; i++)
					{
						XmlNode elementNode = node.ChildNodes.Item(i);
						int indexVal = Convert.ToInt32(elementNode.Attributes["i"].Value);
						
						// Each listed index is updated in place, created, or set to null; indices
						// absent from the node keep their old entries.
						list[indexVal] = InternalSetModelValue(elementNode, list[indexVal]);
					}
				}
								
				// Stores a newly created list; for an existing list it assigns the same reference
				// again.
				field.SetValue(this, list);
			}
		}		
	}
}
