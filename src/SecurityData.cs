/*
 * Turns strings into byte arrays by adding a per-process random key byte by byte, and turns them
 * back. A byte-sum check makes reading return "0" when the bytes or the stored sum do not match.
 * The key is made lazily by the first DESEncrypt call and held in a static field. DESDecrypt
 * therefore only undoes values encrypted earlier in the same process. SHAstring separately gives a
 * lowercase hex SHA-1 of a UTF-8 string.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

	public class SecurityData
	{
	
		/// <summary>
		/// Created on the first encryption and never saved. Decrypting before any encryption passes
		/// null to GetBytes, which throws.
		/// </summary>
		private static string keyCode;
	
	    /// <summary>
	    /// Return 8 bytes strings
	    /// </summary>
	    /// <returns></returns>
	    public static string MakeCode()
	    {
	        StringBuilder sb = new StringBuilder();
        
	        RandomNumberGenerator r = new RNGCryptoServiceProvider();
	        byte[] buf = new byte[8];
	        r.GetBytes(buf);
	        for (int i = 0; i < 8; i++)
	        {
	            // Maps each random byte to a char code from 65 to 116. For example, byte 200 gives
	            // 200 % 52 = 44, and 44 + 65 = 109, which is 'm'.
	            Char ch = Convert.ToChar(buf[i] % 52 + 65);
	            sb.Append(ch);
	        
	        }
	        return sb.ToString();
	    }
    
	    public static byte[] DESEncrypt(string inStr, ref int sum)
	    {
	        if (keyCode == null)
	        {
	            keyCode = MakeCode();
	        }
        
	        return DesEncrypt(inStr, keyCode, ref sum);
	    }
    
    
	    private static byte[] DesEncrypt(string str, string key, ref int sum)
	    {
	        // The 8-char key becomes 16 UTF-16 bytes, which repeat across the input.
	        byte[] keyArray = ConvertStringToByteArray(key);
        
	        sum = 0;
	        //make byte-array from plane-string
	        byte[] inputArray = ConvertStringToByteArray(str);
        
        
	        byte[] outArray = new byte[inputArray.Length];
        
	        for (int i = 0; i < inputArray.Length; i++)
	        {
	            byte cal = inputArray[i];
            
	            // The sum is taken over the plaintext bytes. For "5", whose bytes are 0x35 and
	            // 0x00, the sum is 53.
	            sum += cal;
	            // Adds the matching key byte modulo 256. With key 'm' (0x6D, 0x00), the byte 0x35
	            // becomes 0xA2.
	            outArray[i] = (byte) ((cal + keyArray[i % keyArray.Length]) % 256);
	        }
	        return outArray;
	    }
    
	    public static string DESDecrypt(byte[] inByte, int sum)
	    {
	        return DesDecrypt(inByte, keyCode, sum);
	    }
    
	    private static string DesDecrypt(byte[] inByte, string key, int sum)
	    {
        
	        byte[] keyArray = ConvertStringToByteArray(key);
	        int count = 0;
	        byte[] outArray = new byte[inByte.Length];
	        for (int i = 0; i < inByte.Length; i++)
	        {
	            byte cal = inByte[i];
	            // Adding 256 keeps the value non-negative before the modulo, which undoes the
	            // addition from DesEncrypt.
	            outArray[i] = (byte) ((cal + 256 - keyArray[i % keyArray.Length]) % 256);
	            count += outArray[i];
	        
	        }
	        // Returns "0" instead of throwing, so the numeric wrappers read a mismatched value
	        // back as zero.
	        if (sum != count)
	        {
	            return "0";
	        }
        
	        return ConvertByteArrayToString(outArray);
	    }
    
    
	    private static byte[] ConvertStringToByteArray(string s)
	    {
	        UnicodeEncoding ue = new UnicodeEncoding();
	        return ue.GetBytes(s);
	    }
    
	    private static string ConvertByteArrayToString(byte[] b)
	    {
	        UnicodeEncoding ue = new UnicodeEncoding();
	        return ue.GetString(b, 0, b.Length);
	    }
    
	    public static string SHAstring(string str)
	    {
	        // 바이트로스트링 정보를 읽어 들인다. 
	        UTF8Encoding enc = new UTF8Encoding() ;
        
	        byte[] data = enc.GetBytes(str) ;

	        // 해시를 암호화화는 객체이다. 
	        SHA1 sha = new SHA1CryptoServiceProvider();
	        // 바이트 스트링에 대한 해시코드를 구한다.  
	        byte[] sha_hash = sha.ComputeHash(data) ;
        
	        // SHA로 변경된 바이트스트링을 16진수 문자열로 변경하여 반환. 
	        return System.BitConverter.ToString(sha_hash).Replace("-", String.Empty).ToLower();
	    }
	}
