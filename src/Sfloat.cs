/*
 * Holds a float only as key-shifted bytes plus their plaintext byte sum. Each read decrypts and
 * parses the value again. Implicit conversions let it stand in for float. ++ and -- build a new
 * instance rather than changing the old one.
 */
using UnityEngine;

	public class Sfloat
	{
		public float orgValue;
		public int sum;
		public byte[] _value;
		
		public Sfloat(float v)
		{
			
			// The "R" format keeps enough digits for the value to parse back exactly.
			_value = SecurityData.DESEncrypt(v.ToString("R"), ref sum);

		}
		
		public override string ToString()
		{
			return string.Format(string.Empty + ((float)this));
		}
		
		
		public static implicit operator Sfloat(float v)
		{
			return new Sfloat(v);
		}
		
		
		public static implicit operator float(Sfloat sValue)
		{
			// Reads as 0 when the byte-sum check fails.
			return float.Parse(SecurityData.DESDecrypt(sValue._value, sValue.sum));
		}
		
		
		public static Sfloat operator ++(Sfloat s1)
		{
			// Returns a new instance, so other references to the old object keep the old value.
			return s1 = (float)s1 + 1.0f;
		}

		public static Sfloat operator --(Sfloat s1)
		{
			return s1 = (float)s1 - 1.0f;
		}

	}
