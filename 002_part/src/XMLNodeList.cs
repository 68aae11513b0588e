using System;

/// <summary>
/// The children of one tag name under an XMLNode, in document order; XMLNode's path lookup reads it as an
/// Array and indexes into it.
/// </summary>
[Serializable]
public class XMLNodeList : UnityScript.Lang.Array
{
}
