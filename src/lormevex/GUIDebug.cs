/*
 * Passes messages and errors unchanged to Unity's Debug.Log and Debug.LogError.
 */
using UnityEngine;

namespace lormevex{
	public class GUIDebug
	{
		public static void Log(object msg)
		{
			Debug.Log(msg);
		}
		
		public static void LogError(object msg)
		{
			Debug.LogError(msg);
		}
	}
}
