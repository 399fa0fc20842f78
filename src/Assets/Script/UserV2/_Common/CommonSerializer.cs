/*
 * Converts objects to and from ManifestData by reflection, driven by lists of field names that
 * each object supplies for the save type. Saving walks the named fields and splits them into
 * arrays, generic lists and single values. Collections become a "name#Length" entry followed by
 * "name#i" entries, TaggedBehaviour references become integer tags looked up in a tag dictionary,
 * and nested ManifestSerializable or resource objects become nested ManifestData. Loading reverses
 * this: it first resizes collections from their length entries, then assigns each field or item,
 * turning tags back into behaviours through an int-to-TaggedBehaviour dictionary. Level and prefab
 * loading run in a fixed order (create LevelObjects, add their components and rebuild the
 * hierarchy, then load fields) so that every tag a field refers to already resolves.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Debug=UnityEngine.Debug;

/// <summary>
/// Holds only static members; the only shared state is the reflection flag set below, used for both
/// saving and loading.
/// </summary>
public class CommonSerializer
{
	// Flags for reflection
	public static BindingFlags BindingFlags_AllInst = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// Delegates to the string overload with the full type name, so List&lt;int&gt; gives
    /// "System.Collections.Generic.List`1[System.Int32]" and matches.
    /// </summary>
    public static bool TypeIsGenericList(Type type)
    {
        return TypeIsGenericList(type.ToString());
    }

    public static bool TypeIsGenericList(string type)
    {
        // A prefix test on the type name: true for List`1 of any element type, false for other
        // collections such as Dictionary or a class derived from List, whose names differ.
        return type.StartsWith("System.Collections.Generic.List");
    }

    /// <summary>
    /// Returns the element type for an array (int[] gives int) or a List (its single generic
    /// argument); any other type gives null.
    /// </summary>
    public static Type GetCollectionElementType(Type collectionType)
    {
        if (collectionType.IsArray)
        {
            return collectionType.GetElementType();
        }

        if (TypeIsGenericList(collectionType))
        {
            return collectionType.GetGenericArguments()[0];
        }

        return null;
    }

	// Serializing a specific resource (which has to be serializable in order to work)
	public static ManifestData SaveField(ManifestResourceData resource)
	{
		// Resources are saved with SaveType.Resource and a null tag dictionary, since they stand
		// apart from any level.
		string[] members = resource.DataSaveMembers();
		return SaveField(SaveType.Resource, resource, members, null);
	}
	
	// Saving a Manifest Serializable object
	public static ManifestData SaveField(SaveType saveType, ManifestSerializable mser, Dictionary<TaggedBehaviour, int> d_tag)
	{
		string[] members = null;
		// For any SaveType other than Data or Player, members stays null, and the shared overload
		// then returns null because only Data creates an object when no member list is given.
		if (saveType == SaveType.Data) {
			members = mser.DataSaveMembers();
		} else if (saveType == SaveType.Player) {
			members = mser.PlayerSaveMembers_OnNewObject();
		}
		return SaveField(saveType, mser, members, d_tag);
	}

	// Saving a tagged behaviour.
	public static ManifestData SaveField(SaveType saveType, TaggedBehaviour tbhv, Dictionary<TaggedBehaviour, int> d_tag)
	{
		string[] members = null;
		// Same choice as for ManifestSerializable, but Player saves use PlayerSaveMembers; a null
		// member list outside Data saves again yields a null result.
		if (saveType == SaveType.Data) {
			members = tbhv.DataSaveMembers();
		} else if (saveType == SaveType.Player) {
			members = tbhv.PlayerSaveMembers();
		}
		return SaveField(saveType, tbhv, members, d_tag);
	}
	
	/// <summary>
	/// Creates the ManifestData labelled with the object's full type name, which loading later uses
	/// to recreate the type. For a TaggedBehaviour it also records its tag and parent tag: a
	/// LevelObject's parent is the LevelObject on its transform parent, any other component's
	/// parent is the LevelObject on its own GameObject, and -1 marks no parent or one missing from
	/// the dictionary. Then it calls the matching BeforeSave hook before any field is read.
	/// </summary>
	private static ManifestData InitManifestDataAndCallBeforeSave(SaveType saveType, object obj, Dictionary<TaggedBehaviour, int> d_tag)
	{
        Type objType = obj.GetType();
        ManifestData data = new ManifestData(objType.ToString());

		TaggedBehaviour tagObj = obj as TaggedBehaviour;
		if (tagObj != null)
		{
			if (d_tag != null)
			{
				// The indexer throws KeyNotFoundException for a behaviour not in the dictionary,
				// so every TaggedBehaviour being saved must already have a tag.
				int tag = d_tag[tagObj];
				data.SetTag(tag);
			
				int parentTag = -1;

				// LevelObject are the main root of a scene (or prefab)
				bool isLevelObject = obj as LevelObject != null;
				if (isLevelObject)
				{
					// LO are at the very top, and are the root of a scene or prefab
					Transform parentTransform = tagObj.transform.parent;
					if (parentTransform != null)
					{
						// Only the immediate transform parent is checked; a LevelObject further up
						// the hierarchy is not looked for.
						LevelObject parentLevelObject = parentTransform.gameObject.GetComponent<LevelObject>();
						if (parentLevelObject != null)
						{
							bool success = d_tag.TryGetValue(parentLevelObject, out parentTag);
							if (!success)
							{
								parentTag = -1;
								// For prefabs the parent LO can lie outside the saved set, so -1
								// is stored and loading treats this LO as a root.
								Debug.LogWarning("TaggedBehaviour's LO has a parent LO but it is not in the dictionary. This is ONLY OK in case of PREFABS.");
							}
						}
					}
				}
				else
				{
					// For everybody else, there is a containing LO.
					LevelObject containerLO = tagObj.GetComponent<LevelObject>();
					if (containerLO != null)
					{
						bool success = d_tag.TryGetValue(containerLO, out parentTag);
						if (!success)
						{
							parentTag = -1;
							Debug.LogError("ERROR: Owner LO of component is not in the dictionary !");
						}
					}
					else
					{
						Debug.LogError("ERROR: Component without Level Object !");
					}
				}

				// Loading expects an "m_ParentTag" entry in each saved behaviour, so the parent
				// tag is stored on the behaviour here, before its fields are read.
				tagObj.SetParentTag(parentTag);

				// BeforeSave runs only when a tag dictionary is given; a TaggedBehaviour saved
				// with a null dictionary gets no tag and no BeforeSave call.
				tagObj.BeforeSave(saveType);
			}
			else
			{
				Debug.LogError("Are we trying to serialize a resource that references Tagged Behaviours ? THAT DOESN'T MAKE SENSE.");
			}
		}
		else
		{
			// Checks run in the order TaggedBehaviour, ManifestSerializable, ManifestResourceData;
			// an object of none of these still gets a ManifestData, with no hook called.
			ManifestSerializable mSer = obj as ManifestSerializable;
			if (mSer != null)
			{
				mSer.BeforeSave(saveType);
			}
			else
			{
				ManifestResourceData mRes = obj as ManifestResourceData;
				if (mRes != null)
				{
					mRes.BeforeSave();
				}
			}
		}

		return data;
	}
	/// <summary>
	/// Returns null when obj is null, and also when the member list is null outside Data saves.
	/// Otherwise each named field is looked up by exact, case-sensitive name among the type's
	/// public and non-public, instance and static fields and written through one of three paths.
	/// </summary>
	private static ManifestData SaveField(SaveType saveType, object obj, string[] a_fieldName, Dictionary<TaggedBehaviour, int> d_tag)
	{
		ManifestData data = null;

		if (a_fieldName == null && obj != null) 
		{
			if (saveType == SaveType.Data) {
				Debug.LogError("Type " + obj.GetType() + " doesn't save any field, which is weird.");
				// We do create the object, even if no field will be saved.
				data = InitManifestDataAndCallBeforeSave(saveType, obj, d_tag);
			}
		} 
		else if (a_fieldName != null && obj != null) 
		{
			data = InitManifestDataAndCallBeforeSave(saveType, obj, d_tag);
			Type objType = obj.GetType();

			int cnt = a_fieldName.Length;
			for (int i=0; i<cnt; i++) {
				string fieldName = a_fieldName[i];

				// The field list is read again for each member name; a name that matches no field
				// only logs a warning, and the remaining names are still saved.
				FieldInfo[] objInfo = objType.GetFields(BindingFlags_AllInst);
				bool found = false;
				for (int j=0; j<objInfo.Length; j++) {
					if (objInfo[j].Name == fieldName) {
						Type fieldType = objInfo[j].FieldType;
						string fieldTypeName = fieldType.ToString();
						object fieldValue = objInfo[j].GetValue(obj);

						// Arrays are tested before lists; anything else, null references included,
						// goes to WriteValue with rank -1 so its key is the bare field name.
						if (fieldType.IsArray) 
						{
							SaveSystemArray(saveType, ref data, fieldType, fieldName, fieldValue, d_tag);
						} 
						else if (TypeIsGenericList(fieldTypeName)) 
						{
							SaveList(saveType, ref data, fieldType, fieldName, fieldValue, d_tag);
						} 
						else 
						{
							WriteValue(saveType, data, fieldValue, fieldType, fieldName, -1, d_tag);
						}
						found = true;
					}
				}

				if (!found) {
					Debug.LogWarning("Field " + fieldName + " not found in the " + objInfo.Length + " readable fields ");
				}
			}
		}

		return data;
	}


	// Serializing two collections types, List<Type> and Type[]
	/// <summary>
	/// Saves a system array.
	/// WARNING: Serializing arrays of structs is impossible, as structs are not passed by reference and therefore cannot be set at runtime.
	/// Think about classing them up, instead !
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// <param name='fieldType'>
	/// Field type.
	/// </param>
	/// <param name='fieldName'>
	/// Field name.
	/// </param>
	/// <param name='fieldValue'>
	/// Field value.
	/// </param>
	private static void SaveSystemArray(SaveType saveType, ref ManifestData data, Type fieldType, string fieldName, object fieldValue, Dictionary<TaggedBehaviour, int> d_tag) 
	{
		// A null array writes nothing at all, not even a length, so on load the field keeps
		// whatever the object was built with; SaveList instead writes length 0 for a null list.
		if (fieldValue != null) 
		{
			Array items = fieldValue as Array;
			if (items == null) 
			{
				Debug.LogError("SaveSystemArray of something that isn't one : " + fieldName + " type " + fieldType);
			}

			int cnt = items.Length;
			Type elementType = fieldType.GetElementType();
			
			// The length is written before the items so loading can size the array before
			// assigning entries by rank, e.g. an int[3] field "a" writes "a#Length"=3, then "a#0",
			// "a#1", "a#2".
			WriteCollectionLength(saveType, data, fieldName, cnt);
			
			// Value-type elements are enumerated as boxed objects; reference-type elements are
			// read through an object[] view indexed from 0.
			if (elementType.IsValueType)
			{
				int valItr = 0;
				foreach (object val in items) {
					WriteValue(saveType, data, val, elementType, fieldName, valItr, d_tag);
					valItr++;
				}
				if (valItr != cnt) Debug.LogError("Null Value TYPE : LOL");
			}
			else
			{
				object[] safeArray = items as object[];
				for (int i=0; i<cnt; i++) {
					WriteValue(saveType, data, safeArray[i], elementType, fieldName, i, d_tag);
				}
			}
		} 
	}
	
	private static void SaveList(SaveType saveType, ref ManifestData data, Type fieldType, string fieldName, object fieldValue, Dictionary<TaggedBehaviour, int> d_tag)
	{
		// A null list is saved as length 0, so loading clears the existing list, or creates one
		// through its Instantiate_ method, rather than leaving it untouched.
		if (fieldValue == null) // Empty collection to write.
		{
			WriteCollectionLength(saveType, data, fieldName, 0);
		} 
		else 
		{
			Type elementType = fieldType.GetGenericArguments()[0];
			
			// Count and the Item indexer are read through reflection because the element type is
			// only known at run time; GetProperty with an index argument calls the list's
			// this[int] getter.
			int cnt = (int) fieldType.InvokeMember("Count", 
			                                       BindingFlags_AllInst| BindingFlags.GetProperty, null, fieldValue, null);
			
			WriteCollectionLength(saveType, data, fieldName, cnt);
			
			for (int i=0; i<cnt; i++) {
				object val = fieldType.InvokeMember("Item", 
				                                    BindingFlags_AllInst | BindingFlags.GetProperty, null, fieldValue, new object[] { i });
				WriteValue(saveType, data, val, elementType, fieldName, i, d_tag);
			}
		}	
	}

	private static void WriteCollectionLength(SaveType saveType, ManifestData data, string fieldName, int length)
	{
        // The key is the field name plus "#Length" (field "items" gives "items#Length"), and
        // ObjLoadFields reads it back as an int.
        data.AddData(typeof(int), fieldName + "#Length", length);
	}

	/// <summary>
	/// Chooses the stored form by type: enums as their name string, other value types as
	/// themselves, TaggedBehaviours as their int tag, ManifestSerializable objects (and
	/// ManifestResourceData only in resource saves) as nested ManifestData, and strings or
	/// ManifestData directly. A null reference is not written, so on load the field keeps its
	/// current value.
	/// </summary>
	private static void WriteValue(SaveType saveType, ManifestData data, object val, Type type, string fieldName, int collectionRank, Dictionary<TaggedBehaviour, int> d_tag)
	{
		string extendedFieldName = fieldName;
		// Collection items get the rank appended: field "items" at rank 2 becomes "items#2"; rank
		// -1 means a plain field.
		if (collectionRank != -1) extendedFieldName += "#" + collectionRank;
		
		if (type.IsEnum) 
		{
            // Storing the enum's name rather than its number lets loading use Enum.Parse, so a
            // value still loads after the enum's members are reordered, as long as its name stays.
            data.AddData(typeof(string), extendedFieldName, val.ToString());		
		}
		else if (type.IsValueType) 
		{
            // Other structs are handed over with their declared type and left for ManifestData to
            // store.
            data.AddData(type, extendedFieldName, val);		
		} 
		else if (val != null) 
		{
			TaggedBehaviour tb = val as TaggedBehaviour;
			if (tb != null) 
			{
				int tbtag = -1;
				// A behaviour missing from the dictionary writes nothing, so on load the field
				// keeps its current value.
				bool success = d_tag.TryGetValue(tb, out tbtag);
				if (!success)
				{
					Debug.LogWarning("Untagged behaviour encountered in WriteValue ! Value is lost. This is okay if we're in a prefab only.");
				}
				else
				{
                    data.AddData(typeof(int), extendedFieldName, tbtag);
				}
			} 
			else if (val is ManifestSerializable) 
			{
				ManifestSerializable mser = val as ManifestSerializable;
				// Nested objects recurse with the same save type and dictionary, producing a child
				// ManifestData stored under this key.
				ManifestData mserData = SaveField(saveType, mser, d_tag);
				
                data.AddData(typeof(ManifestData), extendedFieldName, mserData);
			}
			else if (val != null && val is ManifestResourceData && saveType == SaveType.Resource) // Resources need to be saved in Resource Saves only
			{
			    // Resources recurse through the resource overload; outside resource saves such a
			    // value falls through the later branches and reaches the error log.
			    ManifestResourceData res = val as ManifestResourceData;
				ManifestData mresData = SaveField(res);
				
                data.AddData(typeof(ManifestData), extendedFieldName, mresData);
			}
			else if (val is string)
			{
                data.AddData(typeof(string), extendedFieldName, val as string);
			}
			else if (val is ManifestData)
			{
                data.AddData(typeof(ManifestData), extendedFieldName, val as ManifestData);	
			}
			else
			{
				Debug.LogError("Common Serializer doesn't know what to do with type : " + type + " for field named " + fieldName);
			}
		} 
		else // NULL value
		{
			// No need for a tag, simply won't save the value
		}
	}

	// Loading
	private static void LoadLevel_CreateLevelObjects(Level level, LevelSave levelSave)
	{
        // First loading pass: only branches whose stored type is exactly LevelObject are created,
        // by tag, so the component and hierarchy pass can find them in the level's dictionary.
        foreach (ManifestData levelObjectData in levelSave.ma_TaggedBehaviour)
        {
			if (levelObjectData.GetSerializedType() == typeof(LevelObject))
			{
                level.CreateLevelObject(levelObjectData.m_Tag);
			}
        }
	}

	private static void UpdateLOHierarchy(Dictionary<int, TaggedBehaviour> d_tbhv, int childTag, int parentTag)
	{
		// A -1 on either side means no hierarchy link and nothing is done; otherwise both tags
		// must map to LevelObjects, or an error is logged and the child keeps its current parent.
		if (childTag != -1 && parentTag != -1)
		{
			LevelObject childLO = d_tbhv.ContainsKey(childTag) ? d_tbhv[childTag] as LevelObject : null;
			LevelObject parentLO = d_tbhv.ContainsKey(parentTag) ? d_tbhv[parentTag] as LevelObject : null;
			if (childLO != null && parentLO != null)
			{
				// Assigning transform.parent directly keeps the child's world position, since
				// Unity's parent setter preserves the world pose.
				childLO.gameObject.transform.parent = parentLO.gameObject.transform;
			}
			else
			{
				Debug.LogError("CommonSerialize: UpdateLOHierarchy fails to find object(s) with supplied tags " + childTag + " and/or " + parentTag + " in supplied dictionary.");
			}
		}
	}

	/// <summary>
	/// Second loading pass, shared by levels and prefabs. For each saved behaviour it reads
	/// m_ParentTag: LevelObjects are reparented under their parent LevelObject, and other
	/// components are added to their parent LevelObject's GameObject and registered under their
	/// tag. A component whose tag is already in the dictionary is left as is, so behaviours found
	/// in an existing prefab are reused.
	/// </summary>
	private static void CreateLevelObjectComponentsAndUpdateHierarchy(LevelSave save, Dictionary<int, TaggedBehaviour> d_tbhv, Prefab prefab)
	{
		// create the actual components
        foreach (ManifestData branche in save.ma_TaggedBehaviour)
        {
            Type serializedType = branche.GetSerializedType();
            int tag = branche.m_Tag;

			// In prefabs, tags 0 and 1 belong to the top LevelObject and the Prefab itself, which
			// LoadPrefab put in the dictionary beforehand, so those branches are skipped here.
			if (prefab == null || tag >= 2)
			{
				int parentTag = -1;
				bool readSuccess = false;
				// If the read fails, parentTag stays -1; that case is only logged and the branch
				// is skipped.
				branche.GetInt("m_ParentTag", ref readSuccess, ref parentTag);
				if (!readSuccess)
				{
					Debug.LogError("A Tagged Behaviour was serialized in a level without its parent tag. This tag : " + tag);
				}
				else if (serializedType == typeof(LevelObject)) // LevelObject
				{
					if (parentTag != -1)
					{
						UpdateLOHierarchy(d_tbhv, tag, parentTag);
					}
				}
				else // Other component
				{
					// The parent tag must point to a LevelObject already in the dictionary,
					// created by the first pass or, for prefabs, by LoadPrefab_CreateLevelObjects.
					if (!d_tbhv.ContainsKey(tag))
					{
						TaggedBehaviour parentBehaviour;
						d_tbhv.TryGetValue(parentTag, out parentBehaviour);
						LevelObject lo = parentBehaviour as LevelObject;

						if (lo != null)
						{
							// AddComponent takes the stored type name string; if the result is not
							// a TaggedBehaviour, the loop moves on without registering it.
							TaggedBehaviour tbhv = lo.gameObject.AddComponent(branche.m_Type) as TaggedBehaviour;

							if (!tbhv) {
								Debug.LogError("Added a component that is not a TaggedBehaviour ! OR type is not set. Please check type : " + branche.m_Type);
								continue;
							}

							// Prefab components store the prefab and their tag within it; level
							// components store only their tag.
							if (prefab != null)
							{
								tbhv.SetParentPrefab(prefab, tag);
							}
							else
							{
								tbhv.SetTag(tag);
							}

							d_tbhv.Add(tag, tbhv);
						}
						else
						{
							Debug.LogError("An orphaned component is found with tag " + tag);
						}
					}
				}
			}
        }
	}

	private static void LoadLevel_CreateLevelObjectComponentsAndUpdateHierarchy(Level level, LevelSave levelSave)
	{
		CreateLevelObjectComponentsAndUpdateHierarchy(levelSave, level.GetTaggedBehaviourDictionary(), null);
	}

	/// <summary>
	/// Always replaces the field with a fresh array of the saved length, so earlier elements are
	/// discarded and entries start at their defaults until the item pass fills them.
	/// </summary>
	private static void ResizeArrayField(FieldInfo fieldInfo, object obj, int length)
	{
		Type elementType = fieldInfo.FieldType.GetElementType();
		Array array = Array.CreateInstance(elementType, length);
		fieldInfo.SetValue(obj, array);
	}
	
	/// <summary>
	/// Lists are cleared and refilled with placeholder entries so the item pass can assign by
	/// index. If the field is null, a method named "Instantiate_" plus the field name is invoked on
	/// the object to create it; for field "m_Items" that is Instantiate_m_Items. Without such a
	/// method the list is left null and an error is logged.
	/// </summary>
	private static void ResizeGenericList(FieldInfo fieldInfo, object obj, int length)
	{				
		Type listType = fieldInfo.FieldType;
		object listValue = fieldInfo.GetValue(obj);
		
		Type objType = obj.GetType();
		if (listValue == null)
		{
			// If we can't find the list, try to instantiate it via the help function (can't do it from there since we ain't got the object)
			string instantiation = "Instantiate_" + fieldInfo.Name;
			MethodInfo instMethod = objType.GetMethod(instantiation, CommonSerializer.BindingFlags_AllInst);		
			if (instMethod != null)
			{
				objType.InvokeMember(instantiation, CommonSerializer.BindingFlags_AllInst | BindingFlags.InvokeMethod, null, obj, null);
				listValue = fieldInfo.GetValue(obj);
				
				if (listValue == null)
				{
					Debug.LogError("CommonSerializer : has tried to create a generic list with the method " + instMethod + " but it did not do the job.");
					return;
				}
			}
			else
			{
				Debug.LogError("CommonSerializer : Unable to instantiate generic list : " + fieldInfo.Name + " in " + objType + " You should either A) initialize this field in the class declaration, OR B) provide a " + instantiation + " method that will be automatically called by the CommonSerializer in this case");
				return;
			}
		}
			
		listType.InvokeMember("Clear", 
		                      CommonSerializer.BindingFlags_AllInst| BindingFlags.InvokeMethod, null, listValue, null);
		
		// For a saved length of 3 the list ends with three placeholder entries, ready for items 0
		// to 2.
		for (int i=0; i<length; i++) {
			listType.InvokeMember("Add", 
			                      CommonSerializer.BindingFlags_AllInst | BindingFlags.InvokeMethod, null, listValue, new object[] { null });
		}
		
		// Count is checked afterwards; a mismatch is only logged and loading carries on.
		int cnt = (int) listType.InvokeMember("Count", 
		                                      CommonSerializer.BindingFlags_AllInst | BindingFlags.GetProperty, null, listValue, null);
		
		if (cnt != length) {
			Debug.LogError("CustomSerializer failed miserably at resizing list : " + fieldInfo.Name + " in " + objType);
		}

	}

	/// <summary>
	/// Builds a new instance from the saved type name through its parameterless constructor, then
	/// fills its fields; GetTranslatedValue uses it for nested ManifestSerializable values.
	/// </summary>
	public static ManifestSerializable MSCreateAndLoadData(SaveType saveType, ManifestData data, Dictionary<int, TaggedBehaviour> d_tbhv)
	{
        Type type = data.GetSerializedType();
		ManifestSerializable ms = Activator.CreateInstance(type) as ManifestSerializable;

		ObjLoadFields(saveType, ms, data, d_tbhv);

		return ms;
	}

	/// <summary>
	/// Same loading, but into an existing instance, so fields that were not saved keep their
	/// current values.
	/// </summary>
	public static void MSLoadData(SaveType saveType, ManifestSerializable ms, ManifestData data, Dictionary<int, TaggedBehaviour> d_tbhv)
	{		
		ObjLoadFields(saveType, ms, data, d_tbhv);
	}

	/// <summary>
	/// Turns one stored entry back into a field value, using the element type for collection items.
	/// TaggedBehaviour fields expect an int tag resolved in the dictionary (unknown tags give
	/// null). ManifestSerializable fields expect nested ManifestData and are rebuilt. Resource
	/// fields load only in Resource saves, and enums are parsed from their stored name. Anything
	/// else is returned as stored, and any rejected case logs and returns null.
	/// </summary>
	private static object GetTranslatedValue(SaveType saveType, ManifestData data, DataAccessor accessor, Dictionary<int, TaggedBehaviour> d_tbhv, FieldInfo fieldInfo)
	{
		Type valueType = fieldInfo.FieldType;

		Type dataInfoType = accessor.m_ContainerDataType;
		
		if (accessor.m_AccessorType == DataAccessorType.CollectionItem) valueType = GetCollectionElementType(valueType);
		
		// IsSubclassOf is false for the type itself, so a field declared exactly as
		// TaggedBehaviour, ManifestSerializable or ManifestResourceData takes the final branch and
		// receives the stored value unconverted.
		bool isTBHVDerivate = valueType.IsSubclassOf(typeof(TaggedBehaviour));
		bool isManifestDerivate = valueType.IsSubclassOf(typeof(ManifestSerializable));
		bool isDataResourceDerivate = valueType.IsSubclassOf(typeof(ManifestResourceData));
		
		object objValue = null;
		
		if (isTBHVDerivate)
		{
			if (saveType == SaveType.Resource) 
			{
				Debug.LogError ("TaggedBehaviour serialized into a level agnostic file. This is forbidden behaviour that cannot succeed.");
			}
			else if (dataInfoType != typeof(int))
			{
				Debug.LogError("TaggedBehaviour serialized as " + dataInfoType + " but only int is valid");
			}
			else
			{
				int tag = (int) data.Get(accessor);
				if (d_tbhv.ContainsKey(tag)) 
				{
					objValue = d_tbhv[tag];
				}
				else 
				{
					Debug.LogWarning("An unknown tag is mentioned in a ManifestData, the only valid reason would be an external object referenced in a prefab. It'll be set to null.");
				}
			}
		}
		else if (isManifestDerivate)
		{
			if (saveType == SaveType.Resource) 
			{
				Debug.LogError ("ManifestSerializable serialized into a level agnostic file. This is forbidden behaviour that cannot succeed.");
			}
			else if (dataInfoType != typeof(ManifestData))
			{
				Debug.LogError("ManifestSerializable serialized as " + dataInfoType + " but only ManifestData is valid");
			}
			else
			{
				objValue = MSCreateAndLoadData(saveType, data.Get(accessor) as ManifestData, d_tbhv);
			}
		}
		else if (isDataResourceDerivate) 
		{
			if (saveType == SaveType.Resource)
			{
				objValue = LoadResource(data.Get(accessor) as ManifestData);
			}
			else
			{
				Debug.LogError("ManifestResourceData must be saved in their own files, not in a level/player save.");
			}
		}
		else if (valueType.IsEnum)
		{
			string val = (string) data.Get(accessor);
			// Enum.Parse here is case-sensitive and throws on a name the enum no longer has.
			objValue = Enum.Parse(valueType, val);
		}
		else 
		{
			objValue = data.Get(accessor);
		}

		return objValue;
	}

	/// <summary>
	/// Loads one object in two passes over the accessor list. The first pass handles only length
	/// entries, sizing arrays and lists; the second assigns plain fields and collection items by
	/// rank. m_Treated marks accessors already handled, so length entries are not processed again
	/// as values. The object's AfterLoading hook runs last.
	/// </summary>
	private static void ObjLoadFields(SaveType saveType, object obj, ManifestData data, Dictionary<int, TaggedBehaviour> d_tbhv)
	{
		Type objType = obj.GetType();
		FieldInfo[] fieldsInfo = objType.GetFields(BindingFlags_AllInst);
		
		Dictionary<string, FieldInfo> dataFields = new Dictionary<string, FieldInfo>();

		// Faster access to fields in the object
		foreach (FieldInfo fieldInfo in fieldsInfo)
		{
			// Maps field name to FieldInfo so each saved entry is matched with one lookup.
			dataFields.Add(fieldInfo.Name, fieldInfo);
		}
		
		List<DataAccessor> allFields = data.GenerateAccessorList();
		
		// Format the objects to the proper lengths
		foreach (DataAccessor accessor in allFields)
		{
			// Lengths must be applied before any items, because assigning item "a#2" needs the
			// array or list to hold at least three slots already.
			if (!accessor.m_Treated && accessor.m_AccessorType == DataAccessorType.CollectionLength)
			{
				if (dataFields.ContainsKey(accessor.m_FieldName))
				{
					FieldInfo fieldInfo = dataFields[accessor.m_FieldName];
					Type fieldType = fieldInfo.FieldType;
					// The length entry is the int written by WriteCollectionLength.
					int length = (int) data.Get(accessor);
					if (fieldType.IsArray)
					{
						ResizeArrayField(fieldInfo, obj, length);
					}
					else if (TypeIsGenericList(fieldType)) 
					{
						ResizeGenericList(fieldInfo, obj, length);
					}
					else
					{
						Debug.LogError("CommonSerializer : Unexpected collection type " + fieldType);
					}
				}
				else
				{
					Debug.LogError("CommonSerializer: A Serialized field doesn't seem to exist anymore, class is " + objType + " field is " + accessor.m_FieldName + ". This requires a dev for using aliases for on the fly conversion or something.");
				}
				// Marked treated even when the field is missing, so the second pass skips it.
				accessor.m_Treated = true;
			}
		}
		
		// Load the object with all the proper values
		foreach (DataAccessor accessor in allFields)
		{
			if (!accessor.m_Treated) 
			{
				if (dataFields.ContainsKey(accessor.m_FieldName))
				{
					FieldInfo fieldInfo = dataFields[accessor.m_FieldName];
					object objValue = GetTranslatedValue(saveType, data, accessor, d_tbhv, fieldInfo);
					
					// Don't forget to assign this value
					switch (accessor.m_AccessorType)
					{
					// Length accessors never reach this switch, as the first pass already treated
					// them.
					case DataAccessorType.Field:
						fieldInfo.SetValue(obj, objValue);
						break;
					case DataAccessorType.CollectionItem:
						
						Type fieldType = fieldInfo.FieldType;
						object fieldValue = fieldInfo.GetValue(obj);
						int rank = accessor.m_CollectionItemRank;
						
						if (fieldType.IsArray)
						{
							// Array.SetValue(object, int) is found and invoked by reflection to
							// store the item at its rank; lists instead set their Item indexer
							// with the rank and the value.
							MethodInfo mInfo = fieldType.GetMethod("SetValue", new Type[] { typeof(object), typeof(int) });
							mInfo.Invoke(fieldValue, new object[] { objValue, rank });
						}
						else
						{
							fieldType.InvokeMember("Item", CommonSerializer.BindingFlags_AllInst | BindingFlags.SetProperty | BindingFlags.SetProperty, null, fieldValue, new object[] { rank, objValue });
						}
						break;
					}
				}
				else
				{
					Debug.LogError("CommonSerializer: A Serialized field doesn't seem to exist anymore, class is " + objType + " field is " + accessor.m_FieldName + ". This requires a dev for using aliases for on the fly conversion or something.");
				}
				
				accessor.m_Treated = true;
			}
		}

		// Only the first matching hook runs: TaggedBehaviour, then ManifestSerializable, then
		// ManifestResourceData.
		TaggedBehaviour tbObj = obj as TaggedBehaviour;
		if (tbObj != null)
		{
			tbObj.AfterLoading(saveType);
		}
		else
		{
			ManifestSerializable mObj = obj as ManifestSerializable;
			if (mObj != null)
			{
				mObj.AfterLoading(saveType);
			}
			else
			{
				ManifestResourceData mResObj = obj as ManifestResourceData;
				if (mResObj != null)
				{
					mResObj.AfterLoading();
				}
			}
		}
	}

	/// <summary>
	/// Last loading pass: each saved behaviour is matched to the live one by tag and its fields
	/// loaded. Any exception, including a tag missing from the dictionary, is logged with that tag,
	/// and loading moves on to the next behaviour.
	/// </summary>
	private static void LoadLevel_LoadFields(SaveType saveType, LevelSave levelSave, Dictionary<int, TaggedBehaviour> d_tbhv)
	{
		foreach (ManifestData behaviourData in levelSave.ma_TaggedBehaviour)
        {
            try
            {
                TaggedBehaviour tbhv = d_tbhv[behaviourData.m_Tag];

                // Load tagged behaviour specific values
                ObjLoadFields(saveType, tbhv, behaviourData, d_tbhv);
            }
            catch (Exception)
            {
                Debug.LogError("Loading for tag " + behaviourData.m_Tag + " failed ! Look it up.");
            }
        }
	}
	public static void LoadLevel_LoadLevelContent(Level level, ManifestData levelContentData)
	{
		// Level content is loaded as Data with the level's tag dictionary so its fields can
		// reference behaviours; LoadLevel calls it after the hierarchy is built and before
		// behaviour fields load.
		ObjLoadFields(SaveType.Data, level.m_LevelContent, levelContentData, level.GetTaggedBehaviourDictionary());
	}

	/// <summary>
	/// Counts saved behaviours per stored type name and lists them between header and footer lines;
	/// a null save or behaviour list gives just those lines and an empty filename line. Two
	/// LevelObject branches, for instance, give "LevelObject : 2".
	/// </summary>
	public static string GetContentReport (LevelSave levelSave)
	{
        StringBuilder sb = new StringBuilder();
        Dictionary<string, int> typeToCount = new Dictionary<string, int>();

        if (levelSave != null)
        {
            if (levelSave.ma_TaggedBehaviour != null)
            {
                foreach (ManifestData branche in levelSave.ma_TaggedBehaviour)
                {
                    int count = 1;
                    if (typeToCount.ContainsKey(branche.m_Type))
                    {
                        count = typeToCount[branche.m_Type] + 1;
                    }
                    typeToCount[branche.m_Type] = count;
                }
            }
        }

        sb.AppendLine("*** Level Loading report ***");
        sb.AppendLine(levelSave != null ? levelSave.m_LevelFilename : null);
        foreach (var pair in typeToCount)
        {
            sb.Append(pair.Key);
            sb.Append(" : ");
            sb.Append(pair.Value);
            sb.Append("\n");
        }
        sb.AppendLine("*** End Of Report ***");

		return sb.ToString();
	}

	/// <summary>
	/// The order matters: LevelObjects must exist before components are attached to them, and all
	/// behaviours must exist before fields load, since fields resolve tags through the same
	/// dictionary. A null behaviour list loads nothing and logs nothing.
	/// </summary>
	public static void LoadLevel(Level level, LevelSave levelSave)
    {
        if (level != null && levelSave != null)
        {
            if (levelSave.ma_TaggedBehaviour != null)
            {
                LoadLevel_CreateLevelObjects(level, levelSave);
                LoadLevel_CreateLevelObjectComponentsAndUpdateHierarchy(level,levelSave);
                LoadLevel_LoadLevelContent(level, levelSave.m_LevelContent);
                LoadLevel_LoadFields(SaveType.Data, levelSave, level.GetTaggedBehaviourDictionary());
            }
        }
        else
        {
            Debug.LogError("Loading null level or null levelSave");
        }
    }

    /// <summary>
    /// Finds the tag of the prefab's single root LevelObject, the one whose stored parent tag is
    /// -1. The read default of -2 keeps branches without a readable parent tag from counting as
    /// roots. Two roots abort the search and return -1, as does a null or empty save.
    /// </summary>
    public static int GetPrefabLOTag(LevelSave prefabSave)
    {
        int LOTag = -1;

        if (prefabSave != null)
        {
            if (prefabSave.ma_TaggedBehaviour != null)
            {
                int branchesCount = prefabSave.ma_TaggedBehaviour.Count;
                bool error = false;
                for (int i = 0; i < branchesCount && !error; i++)
                {
                    ManifestData branche = prefabSave.ma_TaggedBehaviour[i];
                    if (branche.GetSerializedType() == typeof(LevelObject))
                    {
                        // Let's find its parent tag, it should be -1
                        bool readSuccess = false;
                        int parentTag = -2;
                        branche.GetInt("m_ParentTag", ref readSuccess, ref parentTag);
                        if (readSuccess && parentTag == -1)
                        {
                            if (LOTag == -1)
                            {
                                LOTag = branche.m_Tag;
                            }
                            else
                            {
                                Debug.LogError("Corrupted prefab has more than one root level prefab object, loading aborted");
                                error = true;
                                LOTag = -1;
                            }
                        }
                    }
                }
            }
        }

        return LOTag;
    }

    /// <summary>
    /// Creates a placeholder LevelObject for each saved LevelObject tag not yet in the dictionary,
    /// so tag 0 and LevelObjects already found in the prefab are reused.
    /// </summary>
    public static void LoadPrefab_CreateLevelObjects(LevelSave prefabSave, Dictionary<int, TaggedBehaviour> d_PrefabDictionary, Prefab prefab)
    {
        int branchesCount = prefabSave.ma_TaggedBehaviour.Count;
        for (int i = 0; i < branchesCount; i++)
        {
            ManifestData branche = prefabSave.ma_TaggedBehaviour[i];
            if (branche.GetSerializedType() == typeof(LevelObject))
            {
                int tag = branche.m_Tag;
                if (!d_PrefabDictionary.ContainsKey(tag))
                {
                    LevelObject prefabLevelObject = LevelObject.Factory_CreateLO("TMP NAME: Prefab LO Pseudo Tag " + tag, null, true);
                    d_PrefabDictionary.Add(tag, prefabLevelObject);
					prefabLevelObject.SetParentPrefab(prefab, tag);
				}
            }
        }

    }

    /// <summary>
    /// Collects behaviours under the prefab that belong to it and registers them under their
    /// in-prefab tag, so the component pass reuses them instead of adding new ones; a tag already
    /// present keeps its first entry and only logs a warning.
    /// </summary>
    public static void LoadPrefab_IdentifyExistingBehaviours(Prefab prefab, Dictionary<int, TaggedBehaviour> d_tbhv)
    {
        // Deserialize all existing stuff if it's already in the prefab (may happen)
        List<TaggedBehaviour> alreadyTaggedBehaviourInHierarchy = new List<TaggedBehaviour>();
        Prefab.GetTopPrefabLevelTaggedBehavioursInChildren(prefab.gameObject, ref alreadyTaggedBehaviourInHierarchy, 0);
        foreach (TaggedBehaviour tbhv in alreadyTaggedBehaviourInHierarchy)
        {
            if (tbhv.GetParentPrefab() == prefab)
            {
                try
                {
                    d_tbhv.Add(tbhv.GetTagInPrefab(), tbhv);
                }
                catch (ArgumentException)
                {
                    Debug.LogWarning("Already in there : " + tbhv + " tagged " + tbhv.GetTagInPrefab());
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds a prefab from its save onto the existing Prefab object. Tags 0 and 1 are fixed to
    /// the top LevelObject and the Prefab. Then existing behaviours are identified, missing
    /// LevelObjects and components created, and fields loaded. The top object's world pose is
    /// captured first and restored afterwards, so loaded values cannot move it. Sub-prefabs then
    /// load recursively, carrying the chain of loaded filenames.
    /// </summary>
    public static void LoadPrefab(Prefab prefab, LevelSave prefabSave, string[] a_NestingLoopBlackList)
    {
        if (prefabSave != null && prefab != null)
        {
            LevelObject levelObject = prefab.GetComponent<LevelObject>();
            if (prefabSave.ma_TaggedBehaviour != null && levelObject != null)
            {
                // Store the top level LevelObject's pose
                Dictionary<int, TaggedBehaviour> d_tbhv = new Dictionary<int, TaggedBehaviour>();
                Vector3 levelObjPos = levelObject.transform.position;
                Quaternion levelObjRot = levelObject.transform.rotation;

                d_tbhv.Add(0, levelObject);  // LO tag, pointing to the LO at the very top of the prefab
                d_tbhv.Add(1, prefab);       // Prefab tag, pointing at the prefab

                // Deserialize all existing stuff if it's already in the prefab (may happen)
                LoadPrefab_IdentifyExistingBehaviours(prefab, d_tbhv);

                LoadPrefab_CreateLevelObjects(prefabSave, d_tbhv, prefab);

                CreateLevelObjectComponentsAndUpdateHierarchy(prefabSave, d_tbhv, prefab);

                LoadLevel_LoadFields(SaveType.Data, prefabSave, d_tbhv);  // This allows to retarget eventual TB to the proper place, and finalize object loading

                levelObject.transform.position = levelObjPos;
                levelObject.transform.rotation = levelObjRot;

				// The initial pose is re-saved only when one already exists, while the children's
				// initial positions are re-saved after every restore.
				if (levelObject.hasInitPose()) levelObject.saveInitPose();
				levelObject.SaveChildrenInitPos();

                // Do the same thing regarding sub-prefabs: deserialize them or ignore them, then call them up.
                Prefab[] subPrefabs = prefab.GetComponentsInChildren<Prefab>();
                foreach (Prefab subPrefab in subPrefabs)
                {
                    if (subPrefab != prefab)
                    {
                        // Prefab loop cutting :
                        // our parameter contains the full list of loaded prefabs from (from first to last loaded).
                        // If in the list is found a subPrefab's filename, the sub prefab will not load, or we'll have an infinite recursion.
                        string subPrefabFilename = subPrefab.GetFileName();
                        int blackListCount = a_NestingLoopBlackList.Length;
                        // More than six filenames already in the chain stops further nesting with
                        // an error listing them, e.g. seven names give "a,b,c,d,e,f,g (7)".
                        if (blackListCount > 6)
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder("Too many nested prefabs, should the limit really be pushed upward ? Full list: ");
                            for (int i = 0; i < blackListCount; i++)
                            {
                                sb.Append(a_NestingLoopBlackList[i]);
                                if (i != blackListCount - 1)
                                {
                                    sb.Append(",");
                                }
                                else
                                {
                                    sb.Append(" (");
                                    sb.Append(blackListCount);
                                    sb.Append(")");
                                }
                            }
                            Debug.LogError(sb.ToString());
                        }
                        else
                        {
                            // A sub-prefab whose filename is already in the chain would load
                            // itself again, so it is skipped with a warning.
                            bool inList = false;
                            for (int i = 0; i < blackListCount && !inList; i++)
                            {
                                inList = a_NestingLoopBlackList[i] == subPrefabFilename;
                            }

                            if (inList)
                            {
                                Debug.LogWarning("A Prefab loop is detected ! Nested prefab was not loaded : " + subPrefabFilename);
                            }
                            else
                            {
                                // The child receives the chain with its own filename appended;
                                // this call's own chain variable is not reassigned, so sibling
                                // sub-prefabs each check against the same parent chain.
                                subPrefab.Load(Utils.ArrayConcat<string>(a_NestingLoopBlackList, new string[] { subPrefabFilename }));
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Applies a player save on top of an already loaded level: no objects are created, and only
	/// fields of behaviours whose tags already exist are loaded with SaveType.Player.
	/// </summary>
	public static void LoadLevelPlayerSave(Level level, LevelSave levelSave)
	{
		if (levelSave.ma_TaggedBehaviour != null)
		{
			LoadLevel_LoadFields(SaveType.Player, levelSave, level.GetTaggedBehaviourDictionary());			
		}
	}

	/// <summary>
	/// Resources are created from their stored type and loaded with no tag dictionary;
	/// GetTranslatedValue rejects TaggedBehaviour fields in Resource saves before any tag lookup.
	/// </summary>
	public static ManifestResourceData LoadResource(ManifestData data)
	{
        Type type = data.GetSerializedType();
		ManifestResourceData resource = Activator.CreateInstance(type) as ManifestResourceData;
		ObjLoadFields(SaveType.Resource, resource, data, null);
		return resource;
	}
}
