/*
 * Tracks two terms checkboxes through NGUI click listeners; whenever a click leaves both checked,
 * it sends agreement to the server, then shows the main ranking UI and checks the first popups.
 */
using UnityEngine;

public class Terms : MonoBehaviour {
	
	public UICheckbox checkBox_0;
	public UICheckbox checkBox_1;
	
	bool isCheck_0 = false;
	bool isCheck_1 = false;
	
	void Awake()
	{	
		UIEventListener lScript = UIEventListener.Get(checkBox_0.gameObject);
		// Each click rereads the box, so unchecking clears its flag and rechecking sends agreement
		// again.
		lScript.onClick = CheckBox_0;
		
		lScript = UIEventListener.Get(checkBox_1.gameObject);
		lScript.onClick = CheckBox_1;
	}
	
	void CheckBox_0(GameObject ob)
	{
		if(checkBox_0.isChecked == true)
		{
			isCheck_0 = true;
		}
		else
		{
			isCheck_0 = false;
		}
		
		Confirm();
	}
	
	void CheckBox_1(GameObject ob)
	{
		if(checkBox_1.isChecked == true)
		{
			isCheck_1 = true;
		}
		else
		{
			isCheck_1 = false;
		}
		
		Confirm();
	}
	
	//이용 동의 확인
	void Confirm()
	{
		if(isCheck_0 == true && isCheck_1 == true)
		{
			//서버에 이용 동의 보내기
			LormevexServer.instance.sendAgree();
			LobbyMain.instance.SetMainRankingUI();
			
			LobbyMain.instance.CheckInitPopUp();
		}
	}
}
