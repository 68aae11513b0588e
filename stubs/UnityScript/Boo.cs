// Stand-in for the Boo runtime that scripts compiled from the engine's script language call:
// Boo.Lang.Hash, Boo.Lang.DuckTypedAttribute and Boo.Lang.Runtime.RuntimeServices (real dynamic
// conversions, equality and string addition).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang
{
	[Serializable]
	public class Hash : Hashtable
	{
		public Hash() { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class DuckTypedAttribute : Attribute { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		static bool IsNumber(object o)
		{
			switch (Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return true;
			}
			return false;
		}

		// null, false, zero, the empty string and a destroyed engine object are false.
		public static bool ToBool(object o)
		{
			if (o == null) return false;
			if (o is bool) return (bool)o;
			if (o is string) return ((string)o).Length > 0;
			if (o is UnityEngine.Object) return (UnityEngine.Object)o != null;
			if (IsNumber(o)) return Convert.ToDouble(o, Inv) != 0.0;
			return true;
		}

		public static int UnboxInt32(object o) { return Convert.ToInt32(o, Inv); }

		public static float UnboxSingle(object o) { return Convert.ToSingle(o, Inv); }

		// Numbers compare by value whatever their types; engine objects by their own equality.
		public static bool EqualityOperator(object a, object b)
		{
			if (a == b) return true;
			if (a is UnityEngine.Object || b is UnityEngine.Object)
				return (a as UnityEngine.Object) == (b as UnityEngine.Object)
					&& (a == null || a is UnityEngine.Object) && (b == null || b is UnityEngine.Object);
			if (a == null || b == null) return false;
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a, Inv) == Convert.ToDouble(b, Inv);
			return a.Equals(b);
		}

		// The value as toType where a numeric or user-defined conversion exists; else unchanged.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (IsNumber(value) && toType.IsPrimitive && toType != typeof(bool))
				return Convert.ChangeType(value, toType, Inv);
			foreach (Type t in new[] { toType, value.GetType() })
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
					if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == toType
						&& m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
						return m.Invoke(null, new[] { value });
			return value;
		}

		public static string op_Addition(string a, string b) { return a + b; }
		public static string op_Addition(string a, object b) { return string.Concat(a, b); }
		public static string op_Addition(object a, string b) { return string.Concat(a, b); }
	}
}
