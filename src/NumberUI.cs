/*
 * Shows a float in a UILabel with a chosen format and pivot. It can count up or down to each new
 * value with an iTween tween. Setting value either starts a tween from the number currently shown
 * or redraws at once. Update polls the inspector fields every frame, so edits to align, format or
 * testNumber take effect while running.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NumberUI : MonoBehaviour {
	UILabel label;
	
	public float testNumber;
	
	public enum Align {LEFT=0, CENTER=1,RIGHT=2, };
	public Align align;
	Align curAlign;
	
	public enum Format {None=0, Comma=1, Fixed=2, Pecentage=3};
	public Format format;
	Format curFormat;
	
	public NumberChange animate;
	
	void Awake(){
		label = GetComponent<UILabel>();
		Initialize();
	}
	
	public void Initialize(){
		// The assignment runs right to left, so the value setter runs last and redraws 0.
		value = curnum = testNumber = 0;
	}
	
	float _value;
	public float value {
		get { return _value; }
		set { _value = value; testNumber = value; ChangeView(); }
	}
	
	float curnum;
	
	void ChangeView(){
		
		if(animate.isChange){
			// A zero duration is replaced by one second.
			if( animate.time == 0 ) animate.time = 1;
			SetTween();
		} else {
			curnum = value;
			CheckOption();
			UpdateView();
		}
	}
	
	void SetTween(){
		iTween.Stop(gameObject);
		// iTween sends each interpolated number to ChangeNumber by its message name. curnum
		// therefore tracks what is shown, and the next tween starts from there.
		iTween.ValueTo(gameObject, iTween.Hash("from", curnum, "to", value, "time", animate.time, "easetype", animate.easeType,"onupdate","ChangeNumber"));
	}
	
	void ChangeNumber(float num){
		curnum = num;
		UpdateView();
	}
	
	void UpdateView(){
		switch(curFormat){
		case NumberUI.Format.None : label.text = ((int)curnum).ToString(); break;
		case NumberUI.Format.Comma : 
			// This pattern prints nothing for zero, so zero is written as "0" afterwards.
			label.text = string.Format("{0:#,###,###,###}", curnum);
			if(curnum == 0)
				label.text = "0";
			break;
		case NumberUI.Format.Fixed : label.text = string.Format("{0:F2}", curnum); break;
		// The percent pattern multiplies by 100 and rounds, so 0.256 shows as 26%.
		case NumberUI.Format.Pecentage : label.text = string.Format("{0:0%}", curnum); break;
		}
		
		switch(curAlign){
			case NumberUI.Align.LEFT :label.pivot = UIWidget.Pivot.Left; break;
			case NumberUI.Align.CENTER : label.pivot = UIWidget.Pivot.Center; break;
			case NumberUI.Align.RIGHT : label.pivot = UIWidget.Pivot.Right; break;
		}
	}
	
	
	void CheckOption(){
		if(curAlign != align) {
			curAlign = align;
			UpdateView();
		}
		
		if(curFormat != format){
			curFormat = format;
			UpdateView();
		}
		
		// Editing testNumber in the inspector pushes it through the value setter.
		if(testNumber != value){
			value = testNumber;
		}
	}
	
	void Update(){
		CheckOption();
	}
}

[System.Serializable]
public class NumberChange {
	public bool isChange;
	public float time;
	public iTween.EaseType easeType = iTween.EaseType.linear;
	
}
