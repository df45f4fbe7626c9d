/*
 * Holds an int as key-shifted bytes plus a checksum, and decrypts it on every read. Implicit
 * conversions let it stand in for int. ++ and -- return new instances.
 */
using UnityEngine;

	public class Sint
	{
		public int orgValue;
		public int sum;
		public byte[] _value;
		
		public Sint(int v)
		{
			_value = SecurityData.DESEncrypt(v.ToString(), ref sum);
		}

	
		public override string ToString()
		{
			return string.Format(string.Empty + ((int)this));
		}

		
		public static implicit operator Sint(int v)
		{
			return new Sint(v);
		}
		
		public static implicit operator int(Sint sValue)
		{
			// A failed checksum makes DESDecrypt return "0", so the value reads as 0.
			return int.Parse(SecurityData.DESDecrypt(sValue._value, sValue.sum));
		}
		
		public static Sint operator ++(Sint s1)
		{
			// Builds a new Sint, so other references to the old instance keep the old value.
			return s1 = (int)s1 + 1;
		}
		
		public static Sint operator --(Sint s1)
		{
			return s1 = (int)s1 - 1;
		}
	}
