/*
 * Holds a long as key-shifted bytes plus a checksum, and decrypts it on every read. Implicit
 * conversions let it stand in for long. ++ and -- return new instances.
 */
using UnityEngine;

	public class Slong {
		public long orgValue;
		public int sum;
		public byte[] _value;
		
		public Slong(long v) {
			_value = SecurityData.DESEncrypt(v.ToString(), ref sum);
		}
		
		public override string ToString() {
			return string.Format(string.Empty + ((long)this));
		}
		
		public static implicit operator Slong(long v) {
			return new Slong(v);
		}
		
		public static implicit operator long(Slong sValue) {
			// A failed checksum makes DESDecrypt return "0", so the value reads as 0.
			return long.Parse(SecurityData.DESDecrypt(sValue._value, sValue.sum));
		}
		
		public static Slong operator ++(Slong s1) {
			// Builds a new Slong, so other references to the old instance keep the old value.
			return s1 = (long)s1 + 1L;
		}

		public static Slong operator --(Slong s1) {
			return s1 = (long)s1 - 1L;
		}	

	}
