/*
 * Shows a non-negative integer as a row of sprite digits, one sprite per place value. Awake
 * creates them all hidden. ChangeNumber sets each digit's frame, hides the unused places, and then
 * shifts the whole row to match the chosen alignment.
 */
using UnityEngine;

public class NumberSet : MonoBehaviour {
	public tk2dAnimatedSprite numberSet;
	public string align;
	public bool isShow;
	public int defaultNumber;
	public int oldNumber=-1;
	public int length;
	public int spacing;
	private float width ;
	private float oldX;
	
	private tk2dAnimatedSprite[] numberArray;
	// Use this for initialization
	void Start () {
		
	}
	
	void Awake(){
	// length fixes how many places can show. A longer number shows only its lowest digits.
	numberArray = new tk2dAnimatedSprite[length];
	width = 22;
	oldX = gameObject.transform.position.x;
		for(int i=0;i < length;i++){
			tk2dAnimatedSprite digit =(tk2dAnimatedSprite) Object.Instantiate(numberSet);
			numberArray[i] = digit;
			digit.transform.parent = gameObject.transform;
			digit.name = gameObject.name+i;
			// Digits are laid out right to left. Sprite 0 holds the ones place at the object's x,
			// and each higher place sits one width plus spacing further left.
			digit.transform.position = new Vector3(transform.position.x+(i*-(width+spacing)),transform.position.y,transform.position.z);
			digit.SetFrame(0);
			digit.renderer.enabled = false;
		}
	}
	
	public void ChangeNumber(int number){
		// oldNumber starts at -1, so a first call with any other number draws.
		if(oldNumber==number) return;
		gameObject.active=true;
		// Negative input is shown as 0.
		if(number<0) number=0;
		string value = number.ToString();
		for(int i=0;i < length;i++){
			tk2dAnimatedSprite digit = numberArray[i];
				if(i < value.Length){
						// Indexing from the end of the string makes sprite i show place i. The
						// frame index equals the digit.
						digit.SetFrame(int.Parse(value[value.Length-1-i].ToString()));
						digit.renderer.enabled=true;
				}else{
						 digit = numberArray[i];
						digit.renderer.enabled=false;
					}
		}
		float movingX =0;
		if(align == "LEFT"){
			// The row moves right by the span of the extra digits. For example, three digits with
			// spacing 2 move 2*22 + 2*2 = 48. CENTER moves half that amount.
			movingX = (value.Length-1) * width+(spacing*(value.Length-1));
		
		}
		if(align == "CENTER"){
			movingX = (value.Length-1) * width/2+(spacing*(value.Length-1)/2);
		
		}
		
		gameObject.transform.position = new Vector3(oldX+movingX,gameObject.transform.position.y,gameObject.transform.position.z);
		oldNumber = number;	
	}
	
	void visible(bool isShow){
	for(int i=0;i < length;i++){
			tk2dAnimatedSprite digit = numberArray[i];
			digit.renderer.enabled=isShow;
		}
	}
}
