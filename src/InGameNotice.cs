/*
 * Image notice popup: Show loads each url from imageNoticeURL into the panel's image loaders, and
 * closing it with the box checked mutes the notice for a number of days.
 */
using System;
using UnityEngine;

public class InGameNotice : MonoBehaviour
{
	public LobbyMain lobbyMain;
	public GameObject cancelBtn;
	public UILabel alarmDay;
	private string[] imgUrl;
	private bool isSetPosition;
	public UIScrollBar scrollBar;
	public UIDraggablePanel panel;
	public UICheckbox checkBox;
	private bool isCheck;
	
	void Awake()
	{
		UIEventListener evl;
		evl = UIEventListener.Get(cancelBtn);
		evl.onClick = Cancel;
				
		evl = UIEventListener.Get(checkBox.gameObject);
		evl.onClick = CheckBox;
	}
	
	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		// Off the phone, a fixed pair of urls replaces the server's list.
		if( !GameData.IsPhone() ) {
			lormevex.GAME_DATA.imageNoticeURL = "http://cdn.example/candy/image/notice/ignBG.png|"+
											"http://cdn.example/candy/image/notice/ign1.png";
		}
		imgUrl = lormevex.GAME_DATA.imageNoticeURL.Split(new char[]{'|'});
		// Each picture loads into the panel's image of the same place.
		EventImageDownLoader[] images = panel.GetComponentsInChildren<EventImageDownLoader>(true);
		// Urls and images pair by index, and the shorter list sets the count.
		for (int i = 0; i < imgUrl.Length && i < images.Length; i++) { images[i].url = imgUrl[i]; images[i].startDownload(); }
		alarmDay.text = lormevex.GAME_DATA.imageNoticeAlarmDay;
	}
	
	void Cancel(GameObject go) 
	{
		if(isCheck) {
			// Stores today plus imageNoticeAlarmDay days; the text must parse as a whole number,
			// or int.Parse throws before CheckInit runs.
			GameData.UpdateNoticeDate(int.Parse(lormevex.GAME_DATA.imageNoticeAlarmDay));
		}
		lobbyMain.CheckInit();	
	}
	
	void CheckBox(GameObject ob) 
	{
		if(checkBox.isChecked){
			isCheck = true;
		}else{
			isCheck = false;
		}
	}
}
