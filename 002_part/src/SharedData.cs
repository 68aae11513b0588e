/*
 * Stores arbitrary objects by name in a hash. setData overwrites an existing key or adds a new
 * one, and removeData and clear drop entries.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class SharedData : MonoBehaviour
{

	private Hash	hashDataTable;
	
	public SharedData() {
		hashDataTable = new Hash();
	}
	
	public virtual void  setData ( String name  ,   object data  ){
		if( hashDataTable.ContainsKey(name) )
			hashDataTable[name] = data;
		else
			hashDataTable.Add( name, data );
	}
	
	public virtual void  removeData ( String name  ){
		hashDataTable.Remove(name);
	}
	
    /// <summary>
    /// The result is duck-typed, so callers compare it with runtime equality.
    /// </summary>
    [Boo.Lang.DuckTyped()]
	public virtual object  getData ( String name  ){
		return hashDataTable[name];
	}
	
	public virtual void  clear (){
		hashDataTable.Clear();
	}
}
