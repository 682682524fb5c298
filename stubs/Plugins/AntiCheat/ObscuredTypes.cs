// Replaces Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): plain values with the conversions and operators the scripts use; nothing is hidden.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Values are kept as plain fields here, with no encryption key and no tampering check on
	/// reads, unlike Anti-Cheat Toolkit's types, which store them encrypted.
	/// </summary>
	[Serializable]
	public struct ObscuredInt
	{
		int value;
		public static implicit operator ObscuredInt(int v) { return new ObscuredInt { value = v }; }
		public static implicit operator int(ObscuredInt v) { return v.value; }
		public static ObscuredInt operator ++(ObscuredInt v) { v.value++; return v; }
		public static ObscuredInt operator --(ObscuredInt v) { v.value--; return v; }
		public override string ToString() { return value.ToString(); }
	}

	[Serializable]
	public struct ObscuredLong
	{
		long value;
		public static implicit operator ObscuredLong(long v) { return new ObscuredLong { value = v }; }
		public static implicit operator long(ObscuredLong v) { return v.value; }
		public override string ToString() { return value.ToString(); }
	}

	[Serializable]
	public struct ObscuredFloat
	{
		float value;
		public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat { value = v }; }
		public static implicit operator float(ObscuredFloat v) { return v.value; }
		public override string ToString() { return value.ToString(); }
	}

	[Serializable]
	public struct ObscuredBool
	{
		bool value;
		public static implicit operator ObscuredBool(bool v) { return new ObscuredBool { value = v }; }
		public static implicit operator bool(ObscuredBool v) { return v.value; }
		public override string ToString() { return value.ToString(); }
	}
}
