using System.Collections;

/// <summary>
/// One part's rows from the parts database as CarParts caches them: its type, the pool keys and
/// prefab names of its pieces, and the rows themselves.
/// </summary>
public class PartsKeys
{
	public int pid;
	public int ptype;
	public string[] keys;
	public string[] names;
	public ArrayList res;

	public virtual void SetData(int pid, int ptype, string[] keys, string[] names, ArrayList res)
	{
		this.pid = pid;
		this.ptype = ptype;
		this.keys = keys;
		this.names = names;
		this.res = res;
	}
}
