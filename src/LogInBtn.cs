/*
 * On click, starts kakaoLogin and sets the KAKAOLOGIN game state.
 */
using UnityEngine;

public class LogInBtn : MonoBehaviour
{
	public GameMain gameMain;
	void OnClick()
	{
		LormevexServer.instance.kakaoLogin();
		GameData.gameState = GAME_STATE.KAKAOLOGIN;
	}	
}
