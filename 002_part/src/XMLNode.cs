/*
 * Hash-backed XML node that follows paths made of keys joined by '>' and returns the value found
 * as a list, node or string.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class XMLNode : Boo.Lang.Hash {
	public XMLNode () {
	}
	public virtual XMLNodeList GetNodeList ( string path  ){
		return ( GetObject(path) as XMLNodeList );
	}
	public virtual XMLNode GetNode ( string path  ){
		return ( GetObject(path) as XMLNode );
	}
	public virtual string GetValue ( string path  ){
		return ( GetObject(path) as String );
	}
	[DuckTyped]
	private object GetObject ( string path  ){
		// A token that follows a list is read as an index. For example, "a>b>0>c" reads key a,
		// then key b (a list), then element 0, then key c.
		var tokens = path.Split((">")[0]);
		var fNode = this;
		XMLNodeList fNodeList = null;
		var bList = false;
		object fCheck = null;
		for (var i = 0;i < tokens.Length ;i++){
			if(bList){
				var fListNode = fNodeList[UnityBuiltins.parseInt(tokens[i])];
				fNode = (XMLNode)fListNode;
				fCheck = fListNode;
				bList = false;
			}else{
				fCheck = fNode[tokens[i]];
				if(fCheck is UnityScript.Lang.Array){
					fNodeList = ( fCheck as XMLNodeList );
					bList = true;
				}else{
					// A value that is not a list ends the walk. If tokens remain, the path reached
					// so far is logged and that value is returned.
					if(i != tokens.Length-1){
						var fPath = string.Empty;
						for (var j = 0;j <= i ;j++){
							fPath = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fPath, ">"), tokens[j]);
						}
						SMDebug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("xml path search truncated. Wanted: ", path), " got: "), fPath));
					}
					return fCheck;
				}
			}
		}
		// A path that ends on a list returns the list itself.
		if(bList){
			return fNodeList;
		}else{
			return fNode;
		}
	}
}
