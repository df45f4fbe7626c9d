/*
 * Event notice popup with a confirm button and an optional cancel button. Both buttons close the
 * popup and hand control back to LobbyMain.CheckGift; confirm also opens GameData.eventLink when
 * it is non-empty. SetConfirm and SetBoth switch between a single centred button and a
 * side-by-side pair.
 */
using UnityEngine;

public class EventPopUp : MonoBehaviour {
	public LobbyMain lobbyMain;
	
	public GameObject confirmBtn;
	public GameObject cancelBtn;
	
	public UILabel eventText;
	
	public EventImageDownLoader eventImage;
	
	private int cancelX = -130;
	private int confirmX = 130;
	// Use this for initialization
	void Awake () {
		UIEventListener lis = UIEventListener.Get(confirmBtn);
		lis.onClick = Confirm;
		
		lis = UIEventListener.Get(cancelBtn);
		lis.onClick = Close;
	}
	
	private void Confirm(GameObject go)
	{
		gameObject.SetActiveRecursively(false);
		lobbyMain.CheckGift();
		if(GameData.eventLink != string.Empty)
			Application.OpenURL(GameData.eventLink);
	}	
	
	private void Close(GameObject go)
	{
		gameObject.SetActiveRecursively(false);
		lobbyMain.CheckGift();
	}
	
	public void SetConfirm()
	{
		// Only x changes, to 0, which centres the lone confirm button while keeping its own y and
		// z.
		confirmBtn.transform.localPosition = new Vector3(0, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		confirmBtn.SetActiveRecursively(true);
		cancelBtn.SetActiveRecursively(false);	
	}
	
	public void SetBoth()
	{
		confirmBtn.transform.localPosition = new Vector3(confirmX, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		// Cancel takes the confirm button's y and z so the pair stays on one line, at x = -130 and
		// x = +130.
		cancelBtn.transform.localPosition = new Vector3(cancelX, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		confirmBtn.SetActiveRecursively(true);
		cancelBtn.SetActiveRecursively(true);	
	}
}
