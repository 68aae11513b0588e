// Stand-in for the UnityScript runtime library (UnityScript.Lang): the dynamic Array, the
// built-in functions parseInt/parseFloat and the string extension get_length.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace UnityScript.Lang
{
	// A growable list of objects with the script language's Push/Pop/Shift/Join.
	[Serializable]
	public class Array : IList
	{
		protected ArrayList items = new ArrayList();

		public Array() { }
		public Array(params object[] values) { if (values != null) items.AddRange(values); }

		public static implicit operator Array(System.Array values)
		{
			Array a = new Array();
			if (values != null) a.items.AddRange(values);
			return a;
		}

		public virtual int length
		{
			get { return items.Count; }
			set { if (value < items.Count) items.RemoveRange(value, items.Count - value); else while (items.Count < value) items.Add(null); }
		}
		public virtual int Count { get { return items.Count; } }

		public virtual object this[int index]
		{
			get { return items[index]; }
			set { if (index >= items.Count) length = index + 1; items[index] = value; }
		}

		public virtual void Add(object value) { items.Add(value); }
		public virtual int Push(object value) { items.Add(value); return items.Count; }
		public int push(object value) { return Push(value); }
		public virtual object Pop()
		{
			if (items.Count == 0) return null;
			object o = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			return o;
		}
		public virtual object Shift()
		{
			if (items.Count == 0) return null;
			object o = items[0];
			items.RemoveAt(0);
			return o;
		}
		public object shift() { return Shift(); }
		public virtual void RemoveAt(int index) { items.RemoveAt(index); }
		public virtual void Remove(object value) { items.Remove(value); }
		public virtual void Clear() { items.Clear(); }

		public virtual string Join(string separator)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < items.Count; i++) { if (i > 0) sb.Append(separator); sb.Append(items[i]); }
			return sb.ToString();
		}
		public override string ToString() { return Join(","); }

		// A typed array of the elements, each converted to type.
		public virtual System.Array ToBuiltin(Type type)
		{
			System.Array a = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(Boo.Lang.Runtime.RuntimeServices.Coerce(items[i], type), i);
			return a;
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		int IList.Add(object value) { Add(value); return items.Count - 1; }
		public bool Contains(object value) { return items.Contains(value); }
		public int IndexOf(object value) { return items.IndexOf(value); }
		public void Insert(int index, object value) { items.Insert(index, value); }
		bool IList.IsFixedSize { get { return false; } }
		bool IList.IsReadOnly { get { return false; } }
		void ICollection.CopyTo(System.Array array, int index) { items.CopyTo(array, index); }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return items.SyncRoot; } }
	}

	public static class UnityBuiltins
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static int parseInt(string value) { return int.Parse(value, NumberStyles.Integer, Inv); }
		public static float parseFloat(string value) { return float.Parse(value, NumberStyles.Float, Inv); }
		public static float parseFloat(int value) { return value; }
	}

	public static class Extensions
	{
		public static int get_length(string value) { return value.Length; }
	}
}
