/*
 * Runs the result and standby screen of a cooperative play-with-friend mode. It moves photo
 * frames, score boards, a wooden slider gauge, bird poses and a countdown clock, and sends its
 * four buttons to the retry, send-result, item-shop and friend-choice flows. SetDestScore builds
 * the pre-game view as a chain of iTween ValueTo tweens, whose onupdate callbacks write labels and
 * positions; the chain ends in ReadyComplete, which starts the timer. ShowResult builds the
 * post-game view and runs ShowMissionGauge, whose completion in MissionGaugeComplete plays the
 * success or failure animation. Update counts down the shared GameData.withPlayResultTime while
 * isStartTimer is set, and isResult decides where expiry leads.
 */
using System.Collections;
using UnityEngine;

public class WithFriendResult : MonoBehaviour {
	public GameObject retryBtn; //	다시 하기
	public GameObject sendResultBtn; //	결과를 보냅니다.
	public GameObject startBtn; //	로비로 가기
	public GameObject choiceFriendBtn; //	상대를 선택합니다.
	
	public GameObject photo; //	사진들
	public HeartSlot heartSlot; //	하트슬롯
	public UILabel remainTime; // 	남은시간
	public UILabel destScore; // 	상대방의 최소점수
	public UILabel destCandy; // 	사탕
	public UILabel totalScore; // 	내 점수
	public FaceDownLoadTexture myPhoto; //	내 사진
	public FaceDownLoadTexture friendPhoto; //	상대친구 사진
	public UISlider woodSlider; //	나무 슬라이더
	public GameObject myPhotoFrame; //	내 사진 프레임
	public GameObject friendPhotoFrame; //	상대친구 사진 프레임
	public GameObject clockParent; //	시계
	public GameObject clock; //	시계 스핀용
	public GameObject destScoreBoard; //	상대 나무 스코어판
	public GameObject destCandyBoard; //	사탕 나무 스코어판
	public GameObject birdIdle; //	새 
	public GameObject birdFail; //	새 실패
	public GameObject birdSuccess; //	새 성공
	public tk2dSprite failBg; // 실패 시 페이드인할 하얀색bg

	public int missionScore = 0; //	상대 최소점수
	public int myMissonScore = 0; // 내 점수
	public int friendMissionScore = 0; // 상대방 점수
	public int missionCandy = 0; // 사탕갯수

	/// <summary>
	/// OnSliderChange maps the slider onto the photo strip's local y between these two bounds, with
	/// slider value 1 at photoStartY.
	/// </summary>
	private float photoStartY = 230f; // 사진 슬라이드 제일 아래
	private float photoEndY = 500f; // 사진 슬라이드 제일 위 
	/// <summary>
	/// SetDestScore places both score boards at destBoardStartY and tweens them up to
	/// destBoardEndY, while ShowResult puts them straight at destBoardEndY.
	/// </summary>
	private float destBoardStartY = -89f;
	private float destBoardEndY = 141f;

	private int oldTime = 0;
	private bool isGaugeMove = false;
	private bool isStartTimer = false; // 타이머 on off
	/// <summary>
	/// Read by CheckTimer on expiry: true sends the flow to friend choice or result sending, false
	/// sends it to the item shop.
	/// </summary>
	private bool isResult = false; // 지난 결과냐에 따라 시계 속도 다름, True면 결과, False면 게임
	/// <summary>
	/// When true, ReadyComplete also runs ShowMissionGauge, so the pre-game view shows the combined
	/// score on the gauge.
	/// </summary>
	private bool isWithPlay = false; // 함께하기로 게임했으면 true
	/// <summary>
	/// Reset to zero in SetDestScore and counted up in ChangeMissionScoreAlpha to end the pingpong
	/// blink.
	/// </summary>
	private int scoreBlinkCount = 0; // 무한반복 blink 방지

	public tk2dAnimatedSprite confetti; // 환호 종이
	/// <summary>
	/// Captured in Awake from myPhotoFrame and used as the reset y for both frames, so it must be
	/// read before any tween moves that frame.
	/// </summary>
	private float originPhotoFrameY = 0f;
	private float timer = 60f;

	/// <summary>
	/// Single container for every confetti clone, so RemoveConfetti can destroy them all by walking
	/// its children.
	/// </summary>
	private GameObject confettiParent;

	void Awake () {
		// Each button gets its handler here; the handlers take the clicked GameObject, which they
		// ignore.
		UIEventListener.Get( retryBtn ).onClick = Retry;
		UIEventListener.Get( sendResultBtn ).onClick = SendResult;
		UIEventListener.Get( startBtn ).onClick = GotoItemShop;
		UIEventListener.Get( choiceFriendBtn ).onClick = ChoiceFriend;

		// Starts the strip at photoStartY, which matches a slider value of 1 in OnSliderChange.
		photo.transform.localPosition = new Vector3( photo.transform.localPosition.x, photoStartY, photo.transform.localPosition.z );
		totalScore.text = "0";
		destScore.text = "0";
		destCandy.text = "X 0";

		originPhotoFrameY = myPhotoFrame.transform.localPosition.y;

		confettiParent = new GameObject();
		confettiParent.name = "confettiParent";
		confettiParent.gameObject.transform.parent = this.gameObject.transform;
	}

	void Update () {
		CheckTimer();
	}

	//	slider
	public void OnSliderChange () {
		// The mapping is inverted: a slider value of 0.25 gives tmpVal 0.75, an offset of 270 *
		// 0.75 = 202.5, and a y of 432.5.
		float tmpVal = 1f - woodSlider.sliderValue;
		float nowValue = ( photoEndY - photoStartY ) * tmpVal;
		photo.transform.localPosition = new Vector3( photo.transform.localPosition.x, photoStartY + nowValue, photo.transform.localPosition.z );
	}
	
	public void SetMyScore () {
		// The custom format "###,###,###" gives 1234567 as "1,234,567", but it gives an empty
		// string for zero, which is why the next two lines write "0".
		totalScore.text = string.Format( "{0:###,###,###}", myMissonScore + friendMissionScore );
		destScore.text = string.Format( "{0:###,###,###}", missionScore );
		if ( myMissonScore + friendMissionScore == 0 ) totalScore.text = "0";
		if ( missionScore == 0 ) destScore.text = "0";
	}

	//	결과보여주기
	public void ShowResult () {
		// Stops leftover tweens and resets frame position and rotation, so a dance or fall from an
		// earlier showing does not carry over.
		iTween.Stop( this.gameObject );
		iTween.Stop( myPhotoFrame.gameObject );
		iTween.Stop( friendPhotoFrame.gameObject );
		failBg.gameObject.SetActiveRecursively( false );
		myPhotoFrame.transform.localPosition = new Vector3( myPhotoFrame.transform.localPosition.x, originPhotoFrameY, myPhotoFrame.transform.localPosition.z );
		friendPhotoFrame.transform.localPosition = new Vector3( friendPhotoFrame.transform.localPosition.x, originPhotoFrameY, friendPhotoFrame.transform.localPosition.z );
		myPhotoFrame.transform.localRotation = Quaternion.identity;
		friendPhotoFrame.transform.localRotation = Quaternion.identity;
		
		destScore.alpha = 1f;
		destCandy.alpha = 1f;
		woodSlider.sliderValue = 1f;
		totalScore.text = "0";
		// GameData.isWithFriendResult is set to true here; SetDestScore sets it to true as well.
		GameData.isWithFriendResult = true;
		
		// The countdown is paused while the state is rebuilt and is resumed further down once the
		// result layout is in place.
		isStartTimer = false;
		heartSlot.UpdateHeart();
		if ( GameData.IsPhone() ) {
			myMissonScore = 0;
			missionScore = lormevex.CoopData.lastCoGameData.goalScore;
			// Own game with no partner chosen: reqScore counts as my score, the friend's score is
			// zero and the choose-friend button is shown. Otherwise fr_Score is mine and reqScore
			// is the friend's.
			if ( GameData.isMyCoOpGame ) {
				choiceFriendBtn.gameObject.SetActiveRecursively( true );
				sendResultBtn.gameObject.SetActiveRecursively( false );
				myMissonScore = lormevex.CoopData.lastCoGameData.reqScore;
				friendMissionScore = 0;
				friendPhoto.gameObject.SetActiveRecursively( false );
			} else {
				choiceFriendBtn.gameObject.SetActiveRecursively( false );
				sendResultBtn.gameObject.SetActiveRecursively( true );
				myMissonScore = lormevex.CoopData.lastCoGameData.fr_Score;
				friendMissionScore = lormevex.CoopData.lastCoGameData.reqScore;
			}
			
			missionCandy = lormevex.CoopData.lastCoGameData.rewardMoney;
		} else {
			choiceFriendBtn.gameObject.SetActiveRecursively( true );
			sendResultBtn.gameObject.SetActiveRecursively( false );
		}
		
		// Marks the timer as the result-screen timer, so its expiry in CheckTimer leads to friend
		// choice or result sending, not the item shop.
		isResult = true;
		iTween.Stop( this.gameObject );
		iTween.Stop( destScoreBoard.gameObject );
		iTween.Stop( destCandyBoard.gameObject );
		retryBtn.gameObject.SetActiveRecursively( true );
		startBtn.gameObject.SetActiveRecursively( false );
		// The clock sits at (-5, -4) in the result layout and at (74, 6) in the pre-game layouts.
		clockParent.transform.localPosition = new Vector3( -5f, -4f, clockParent.transform.localPosition.z );
		isStartTimer = true;
		
		destScore.text = string.Format( "{0:###,###,###}", missionScore );
		destScoreBoard.transform.localPosition = new Vector3( destScoreBoard.transform.localPosition.x, destBoardEndY, destScoreBoard.transform.localPosition.z );
		destCandyBoard.transform.localPosition = new Vector3( destCandyBoard.transform.localPosition.x, destBoardEndY, destCandyBoard.transform.localPosition.z );
		ShowMissionGauge();

		///////// 새
		if ( GameData.isMyCoOpGame ) {//	아직 상대 선택중
			birdFail.gameObject.SetActiveRecursively( false );
			birdIdle.gameObject.SetActiveRecursively( true );
			birdSuccess.gameObject.SetActiveRecursively( false );
		} else if ( myMissonScore + friendMissionScore >= missionScore ) {
			CreateConfetti();
			birdFail.gameObject.SetActiveRecursively( false );
			birdIdle.gameObject.SetActiveRecursively( false );
			birdSuccess.gameObject.SetActiveRecursively( true );
		} else {
			birdFail.gameObject.SetActiveRecursively( true );
			birdIdle.gameObject.SetActiveRecursively( false );
			birdSuccess.gameObject.SetActiveRecursively( false );
		}
	}
	//	미션 게이지
	private void ShowMissionGauge () {
		iTween.Stop( this.gameObject );
		iTween.Stop( woodSlider.gameObject );
		iTween.Stop( myPhotoFrame.gameObject );
		iTween.Stop( friendPhotoFrame.gameObject );

		if ( missionScore == 0 ) destScore.text = "0";
		
		float fromVal = 1f;
		// The gauge drains from 1 to 1 minus the ratio of the combined score to the goal. For
		// example, 3000 against 5000 ends at 0.4, and any combined score at or above the goal ends
		// at 0 or below.
		float toVal = 1f - ( ( (float)myMissonScore + friendMissionScore ) / missionScore );

		Hashtable hashGauge = new Hashtable();
		hashGauge.Add( "delay", 0.5f );
		hashGauge.Add( "from", fromVal );
		hashGauge.Add( "to", toVal );
		hashGauge.Add( "time", 0.5f );
		// The tween runs on the slider's object but sends its onupdate and oncomplete callbacks to
		// this object, through the two target keys.
		hashGauge.Add( "onupdate", "ChangeSlider" );
		hashGauge.Add( "oncompletetarget", this.gameObject );
		hashGauge.Add( "oncomplete", "MissionGaugeComplete" );
		hashGauge.Add( "onupdatetarget", this.gameObject );
		hashGauge.Add( "easeType", "spring" );
		// Because this tween lives on woodSlider's object, stopping tweens on this.gameObject does
		// not end it; the Stop call on woodSlider at the top of this method does.
		iTween.ValueTo( woodSlider.gameObject, hashGauge );

		// Counts the score label from 0 up to the combined score with the same delay and length as
		// the gauge, so both finish together.
		Hashtable hashScore = new Hashtable();
		hashScore.Add( "delay", 0.5f );
		hashScore.Add( "from", 0 );
		hashScore.Add( "to", myMissonScore + friendMissionScore );
		hashScore.Add( "time", 0.5f  );
		hashScore.Add( "onupdate", "UpdateTotalScore" );
		hashScore.Add( "easeType", "linear" );
		iTween.ValueTo( this.gameObject, hashScore );

		// Both frames are moved to z -40 and keep their x and y.
		myPhotoFrame.transform.localPosition = new Vector3( myPhotoFrame.transform.localPosition.x, myPhotoFrame.transform.localPosition.y, -40 );
		friendPhotoFrame.transform.localPosition = new Vector3( friendPhotoFrame.transform.localPosition.x, friendPhotoFrame.transform.localPosition.y, -40 );
	}

	//	결과보여주기 ( 최초 해보고옹 )
	private void MissionGaugeComplete () {
		totalScore.text = string.Format( "{0:###,###,###}", myMissonScore + friendMissionScore );
		if ( myMissonScore + friendMissionScore == 0 ) totalScore.text = "0";
		// No verdict is shown while a partner is still to be chosen, or unless
		// GameData.isWithFriendGamePlayed is set.
		if ( GameData.isMyCoOpGame ) return;
		if ( !GameData.isWithFriendGamePlayed ) return;

		if ( myMissonScore + friendMissionScore >= missionScore ) { //	점수 충분
			DanceMyPhotoFrame();
			DanceFriendPhotoFrame();
			SoundManager.instance.Play( LobbyMain.instance.uiSound[5] );
			// Random.Range with int arguments excludes the upper bound, so this picks voiceSound
			// index 7 or 8.
			SoundManager.instance.Play( LobbyMain.instance.gameMain.voiceSound[Random.Range( 7, 9 )] );
		} else {//	점수 부족
			FailMyPhotoFrame();
			FailFriendPhotoFrame();
			SoundManager.instance.Play( LobbyMain.instance.uiSound[4] );
			// The fail overlay is made fully transparent before it is activated, then
			// ChangeFailBgAlpha fades it to opaque over 0.5 seconds.
			failBg.color = new Color( 1f, 1f, 1f, 0f );
			failBg.gameObject.SetActiveRecursively( true ); 
			Hashtable failBgHash = new Hashtable();
			failBgHash.Add( "from", 0 );
			failBgHash.Add( "to", 1 );
			failBgHash.Add( "time", 0.5f );
			failBgHash.Add( "onupdate", "ChangeFailBgAlpha" );
			failBgHash.Add( "easeType", "linear" );
			iTween.ValueTo( this.gameObject, failBgHash );
		}
	}
	
	private void ChangeFailBgAlpha ( float val ) {
		failBg.color = new Color( 1f, 1f, 1f, val );
	}

	private void FailMyPhotoFrame () {
		// The frame first tilts to a random z angle over 0.8 to 1.2 seconds. Then, after that same
		// time as a delay, it drops toward y 300 with easeInExpo; with no islocal key, iTween
		// moves in world space.
		float randDelayTime = Random.Range( 0.8f, 1.2f );
		Hashtable hashRot = new Hashtable();
		// The int overload of Random.Range gives an angle from 15 to 19.
		hashRot.Add( "z", Random.Range(15, 20) );
		hashRot.Add( "time", randDelayTime );
		hashRot.Add( "easeType", "linear" );
		iTween.RotateTo( myPhotoFrame.gameObject, hashRot );
		
		hashRot = new Hashtable();
		hashRot.Add( "delay", randDelayTime );
		hashRot.Add( "y", 300 );
		hashRot.Add( "time", 0.5f );
		hashRot.Add( "easeType", "easeInExpo" );
		iTween.MoveTo( myPhotoFrame.gameObject, hashRot );
	}
	
	private void FailFriendPhotoFrame () {
		float randDelayTime = Random.Range( 0.8f, 1.2f );
		Hashtable hashRot = new Hashtable();
		hashRot.Add( "z", Random.Range(-15, -20) );
		hashRot.Add( "time", randDelayTime );
		hashRot.Add( "easeType", "linear" );
		iTween.RotateTo( friendPhotoFrame.gameObject, hashRot );
		
		hashRot = new Hashtable();
		hashRot.Add( "delay", randDelayTime );
		hashRot.Add( "y", 300 );
		hashRot.Add( "time", 0.5f );
		hashRot.Add( "easeType", "easeInExpo" );
		iTween.MoveTo( friendPhotoFrame.gameObject, hashRot );		
	}
	
	//	성공시 데고있기
	private void DanceMyPhotoFrame () {
		// The starting world y is saved, so each cycle rises by randDelayTime * 120 (0.2 s gives
		// 24 units) and returns to that y.
		float y = myPhotoFrame.transform.position.y;
		float randDelayTime = Random.Range( 0.15f, 0.3f );
		Hashtable hashMoveY = new Hashtable();
		hashMoveY.Add( "y", myPhotoFrame.transform.position.y + ( randDelayTime * 120 ) );
		hashMoveY.Add( "time", randDelayTime );
		hashMoveY.Add( "easeType", "linear" );
		iTween.MoveTo( myPhotoFrame.gameObject, hashMoveY );
		
		hashMoveY = new Hashtable();
		hashMoveY.Add( "delay", randDelayTime );
		hashMoveY.Add( "y", y );
		hashMoveY.Add( "time", randDelayTime );
		hashMoveY.Add( "easeType", "linear" );
		hashMoveY.Add( "oncompletetarget", this.gameObject );
		// The return move calls this method again on completion, so the bounce loops until
		// iTween.Stop runs on the frame, as ShowResult, SetClockStopRetryState and SetDestScore
		// do.
		hashMoveY.Add( "oncomplete", "DanceMyPhotoFrame" );
		iTween.MoveTo( myPhotoFrame.gameObject, hashMoveY );
	}
	
	private void DanceFriendPhotoFrame () {
		float y = friendPhotoFrame.transform.position.y;
		float randDelayTime = Random.Range( 0.15f, 0.3f );
		Hashtable hashMoveY = new Hashtable();
		hashMoveY.Add( "y", friendPhotoFrame.transform.position.y + ( randDelayTime * 120 ) );
		hashMoveY.Add( "time", randDelayTime );
		hashMoveY.Add( "easeType", "linear" );
		iTween.MoveTo( friendPhotoFrame.gameObject, hashMoveY );
		
		hashMoveY = new Hashtable();
		hashMoveY.Add( "delay", randDelayTime );
		hashMoveY.Add( "y", y );
		hashMoveY.Add( "time", randDelayTime );
		hashMoveY.Add( "easeType", "linear" );
		hashMoveY.Add( "oncompletetarget", this.gameObject );
		hashMoveY.Add( "oncomplete", "DanceFriendPhotoFrame" );
		iTween.MoveTo( friendPhotoFrame.gameObject, hashMoveY );
	}
	
	/// <summary>
	/// Onupdate target of the gauge tween in ShowMissionGauge.
	/// </summary>
	private void ChangeSlider ( float val ) {
		woodSlider.sliderValue = val;
	}
	// 다른 상대 선정이나 이런데서 결과창으로 되돌렸을 경우
	//	결과창에서 시계 멈추고 재시도 상태의 게임이 재시도 창으로 바뀐 경우
	public void SetClockStopRetryState () {
		// Resumes the countdown. isResult is left as it was, so expiry follows whichever mode set
		// it last.
		isStartTimer = true;
		destScore.alpha = 1f;
		destCandy.alpha = 1f;
		heartSlot.UpdateHeart();

		retryBtn.gameObject.SetActiveRecursively( true );
		startBtn.gameObject.SetActiveRecursively( false );
		clockParent.transform.localPosition = new Vector3( -5f, -4f, clockParent.transform.localPosition.z );
		iTween.Stop( myPhotoFrame.gameObject );
		iTween.Stop( friendPhotoFrame.gameObject );
		myPhotoFrame.transform.localPosition = new Vector3( myPhotoFrame.transform.localPosition.x, originPhotoFrameY, myPhotoFrame.transform.localPosition.z );
		friendPhotoFrame.transform.localPosition = new Vector3( friendPhotoFrame.transform.localPosition.x, originPhotoFrameY, friendPhotoFrame.transform.localPosition.z );
		
		if ( GameData.isMyCoOpGame ) { //	아직 상대 선택중
			birdFail.gameObject.SetActiveRecursively( false );
			birdIdle.gameObject.SetActiveRecursively( true );
			birdSuccess.gameObject.SetActiveRecursively( false );
			sendResultBtn.gameObject.SetActiveRecursively( false );
			choiceFriendBtn.gameObject.SetActiveRecursively( true );
			failBg.gameObject.SetActiveRecursively( false );
		} else {
			choiceFriendBtn.gameObject.SetActiveRecursively( false );
			sendResultBtn.gameObject.SetActiveRecursively( true );
			
			// On success the overlay is active but transparent; on failure it is shown fully
			// opaque at once, with no fade like the one in MissionGaugeComplete. Confetti is not
			// created again here.
			if ( myMissonScore + friendMissionScore >= missionScore ) {
				failBg.color = new Color( 1f, 1f, 1f, 0f );
				failBg.gameObject.SetActiveRecursively( true );
				birdFail.gameObject.SetActiveRecursively( false );
				birdIdle.gameObject.SetActiveRecursively( false );
				birdSuccess.gameObject.SetActiveRecursively( true );
				DanceMyPhotoFrame();
				DanceFriendPhotoFrame();
			} else {
				failBg.color = new Color( 1f, 1f, 1f, 1f );
				failBg.gameObject.SetActiveRecursively( true );
				birdFail.gameObject.SetActiveRecursively( true );
				birdIdle.gameObject.SetActiveRecursively( false );
				birdSuccess.gameObject.SetActiveRecursively( false );
			}
		}
	}

	private void Retry ( GameObject ob ) {
		iTween.Stop( this.gameObject );
		if ( GameData.IsPhone() ) {
			// On phone, a life count of 1 or less shows a confirm popup and returns before the
			// retry request, so confetti stays in that case.
			if ( lormevex.GAME_DATA.life <= 1 && GameData.IsPhone() ) {//	하트 없을 때 광고 보여주기 핸드폰
				LobbyMain.instance.errorPopUp.UpdateConfirm( CONFIRM_TYPE.NOHEART_TO_RETRY );
                return;
			}
			// A 12-second waiting popup is shown before the server retry request is sent.
			LobbyMain.instance.errorPopUp.Waiting( 12f, true );
			LormevexServer.instance.retryCoGame();
		} else {
			// Other platforms skip the server and go straight to the item shop with a 60-second
			// shop time.
			GameData.isWithFriendGame = true;
			GameData.itemShopTime = 60f;
			LobbyMain.instance.SetItemShop();
		}
		RemoveConfetti();
	}

	/// <summary>
	/// Only asks for confirmation through the popup; the flags and the send itself happen in
	/// SendResultToFriend.
	/// </summary>
	private void SendResult ( GameObject ob ) {
		iTween.Stop( this.gameObject );
		// The countdown is paused while the popup is open; ContinueTimer turns it back on.
		isStartTimer = false;
		LobbyMain.instance.errorPopUp.UpdateConfirm( CONFIRM_TYPE.SEND_WITHPLAY_RESULT );
	}

	public void SendResultToFriend () {
		iTween.Stop( this.gameObject );
		// All play-with-friend flags are cleared before the send, so a later SetDestScore or
		// ShowResult treats the next game as a fresh one.
		GameData.isWithFriendGame = false;
		GameData.isWithFriendGameItemShop = false;
		GameData.isWithFriendGamePlayed = false;
		GameData.isMyCoOpGame = false;
		isStartTimer = false;
		if ( GameData.IsPhone() ) {
			LobbyMain.instance.errorPopUp.Waiting( 12f, true );
			LormevexServer.instance.resultCoGame();
		} else {
			LobbyMain.instance.resultMain.ShowGameOverBoard();
		}
		RemoveConfetti();
	}

	/// <summary>
	/// Only sets isStartTimer; the remaining time kept in GameData is left unchanged.
	/// </summary>
	public void ContinueTimer () {
		isStartTimer = true;
	}

	private void ChoiceFriend ( GameObject ob ) {
		iTween.Stop( this.gameObject );
		LobbyMain.instance.SetChoiceCoOpFriend();
	}

	private void UpdateTotalScore ( float val ) {
		totalScore.text = string.Format( "{0:###,###,###}", (int)val );
		if ( (int)val == 0 ) totalScore.text = "0";
	}

	/// <summary>
	/// The remaining time lives in GameData.withPlayResultTime, not in this component, so the count
	/// continues from its last value each time the timer is switched back on.
	/// </summary>
	private void CheckTimer () {
		if ( !isStartTimer ) return;
		if ( GameData.withPlayResultTime > 0 ) {
			GameData.withPlayResultTime -= Time.deltaTime;
			// The clock is punched once per whole-second change: going from 10.0 to 9.98 truncates
			// to 9, which differs from 10, so it punches and the label shows 9.
			if ( GameData.withPlayResultOldTime != (int)GameData.withPlayResultTime ) {
				PunchClock();
				GameData.withPlayResultOldTime = (int)GameData.withPlayResultTime;
			}
			remainTime.text = GameData.withPlayResultOldTime.ToString();
			GameData.withPlayResultOldTime = (int)GameData.withPlayResultTime;
		} else {
			// Switching the timer off first makes sure the expiry branch runs only once.
			isStartTimer = false;
			if ( isResult ) {//	결과창 시간 종료일 때
				// 내 게임이면 상대선택
				// 결과 이 게임에 대한 결과보내기
				if ( GameData.isMyCoOpGame ) {
					LobbyMain.instance.SetChoiceCoOpFriend();
				} else {
					SendResult(null);
				}
			} else {//	게임창 시간 종료일 때
				GotoItemShop(null);
			}
		}
	}

	private void PunchClock () {
		Hashtable hash = new Hashtable();
		// Punches the clock's scale by 0.15 on x and y over 0.8 seconds.
		hash.Add( "x", 0.15f );
		hash.Add( "y", 0.15f );
		hash.Add( "onCompleteTarget", this.gameObject );
		hash.Add( "time", 0.8f );
		iTween.PunchScale( clock.gameObject, hash );
	}
	
	//	함께하기 게임시 게임 전과 후에
	public void SetDestScore () {
		// Resets the screen for a play-with-friend game, from the title bar info and leftover
		// tweens down to the button layout, and then starts the intro tween chain.
		LobbyMain.instance.mainTitleBar.UpdateMydInfo();
		iTween.Stop( this.gameObject );
		iTween.Stop( myPhotoFrame.gameObject );
		iTween.Stop( friendPhotoFrame.gameObject );
		failBg.gameObject.SetActiveRecursively( false );
		myPhotoFrame.transform.localPosition = new Vector3( myPhotoFrame.transform.localPosition.x, originPhotoFrameY, myPhotoFrame.transform.localPosition.z );
		friendPhotoFrame.transform.localPosition = new Vector3( friendPhotoFrame.transform.localPosition.x, originPhotoFrameY, friendPhotoFrame.transform.localPosition.z );
		myPhotoFrame.transform.localRotation = Quaternion.identity;
		friendPhotoFrame.transform.localRotation = Quaternion.identity;
		
		birdFail.gameObject.SetActiveRecursively( false );
		birdIdle.gameObject.SetActiveRecursively( true );
		birdSuccess.gameObject.SetActiveRecursively( false );
		
		destScore.alpha = 1f;
		destCandy.alpha = 1f;
		GameData.isWithFriendResult = true;
		heartSlot.UpdateHeart();
		scoreBlinkCount = 0;
		
		// isWithPlay is true when a partner has already been chosen, so ReadyComplete then also
		// shows the combined score on the gauge.
		if ( GameData.isMyCoOpGame ){
			isWithPlay = false;
		} else {
			isWithPlay = true;	
		}

		if ( GameData.IsPhone() ) {
			missionScore = lormevex.CoopData.lastCoGameData.goalScore;
			if ( GameData.isMyCoOpGame ) { //	폰인데 상대방 지명 아직 안했을 때
				myMissonScore = lormevex.CoopData.lastCoGameData.reqScore;
				myPhoto.url = lormevex.GAME_DATA.localUser.image_url;
				myPhoto.ready();
				friendPhoto.gameObject.SetActiveRecursively( false );
			} else {
				friendPhoto.gameObject.SetActiveRecursively( true );
				myMissonScore = lormevex.CoopData.lastCoGameData.fr_Score;
				friendMissionScore = lormevex.CoopData.lastCoGameData.reqScore;
				
				friendPhoto.url = lormevex.GAME_DATA.getUser( GameData.coOpFriendId ).image_url;
				friendPhoto.ready();
				myPhoto.url = lormevex.GAME_DATA.localUser.image_url;
				myPhoto.ready();
			}
			missionCandy = lormevex.CoopData.lastCoGameData.rewardMoney;
		}

		// stackDownload is called on myPhoto only, after both photos have been given a url and
		// ready() on phone.
		myPhoto.stackDownload();

		iTween.Stop( this.gameObject );
		iTween.Stop( destScoreBoard.gameObject );
		iTween.Stop( destCandyBoard.gameObject );
		
		// 초기화 부분
		totalScore.text = "0";
		destScore.text = "0";
		destCandy.text = "X 0";
		isStartTimer = false;
		isResult = false;
		// The label shows the remaining time truncated to whole seconds before the countdown
		// starts.
		remainTime.text = ((int)GameData.withPlayResultTime).ToString();
		woodSlider.sliderValue = 1f;
		destScoreBoard.transform.localPosition = new Vector3( destScoreBoard.transform.localPosition.x, destBoardStartY, destScoreBoard.transform.localPosition.z );
		destCandyBoard.transform.localPosition = new Vector3( destCandyBoard.transform.localPosition.x, destBoardStartY, destCandyBoard.transform.localPosition.z );
		// Both frames start at y -412 and are tweened to -315 through MyPhotoReady and
		// FriendPhotoReady, with the friend's frame 0.1 seconds behind.
		myPhotoFrame.transform.localPosition = new Vector3( myPhotoFrame.transform.localPosition.x, -412f, -22f );
		friendPhotoFrame.transform.localPosition = new Vector3( friendPhotoFrame.transform.localPosition.x, -412f, -22f );

		Hashtable my = new Hashtable();
		my.Add( "from", -412 );
		my.Add( "to", -315 );
		my.Add( "time", 0.3f );
		my.Add( "onupdate", "MyPhotoReady" );
		my.Add( "easeType", "spring" );
		iTween.ValueTo( this.gameObject, my );

		Hashtable friend = new Hashtable();
		friend.Add( "delay", 0.1f );
		friend.Add( "from", -412 );
		friend.Add( "to", -315 );
		friend.Add( "time", 0.3f );
		friend.Add( "onupdate", "FriendPhotoReady" );
		friend.Add( "easeType", "easeInOutExpo" );
		iTween.ValueTo( this.gameObject, friend );
		
		// Intro timeline: frames at 0 to 0.4 s, goal count and board slide at 0.6 to 1.2 s, and
		// the candy count at 1.1 to 1.7 s, which then calls ReadyComplete.
		Hashtable destScoreHash = new Hashtable();
		destScoreHash.Add( "delay", 0.6f );
		destScoreHash.Add( "from", 0 );
		destScoreHash.Add( "to", missionScore );
		destScoreHash.Add( "time", 0.6f );
		destScoreHash.Add( "onupdate", "UpdateDestScore" );
		destScoreHash.Add( "easeType", "easeInOutExpo" );
		iTween.ValueTo( this.gameObject, destScoreHash );

		Hashtable destScoreBoardHash = new Hashtable();
		destScoreBoardHash.Add( "delay", 0.6f );
		destScoreBoardHash.Add( "y", destBoardEndY );
		destScoreBoardHash.Add( "time", 0.6f );
		destScoreBoardHash.Add( "islocal", true );
		destScoreBoardHash.Add( "easeType", "easeInOutExpo" );
		iTween.MoveTo( destScoreBoard.gameObject, destScoreBoardHash );

		Hashtable destCandyBoardHash = new Hashtable();
		destCandyBoardHash.Add( "delay", 0.6f );
		destCandyBoardHash.Add( "y", destBoardEndY );
		destCandyBoardHash.Add( "time", 0.6f );
		destCandyBoardHash.Add( "islocal", true );
		destCandyBoardHash.Add( "easeType", "easeInOutExpo" );
		iTween.MoveTo( destCandyBoard.gameObject, destCandyBoardHash );
		
		
		Hashtable missionCandyHash = new Hashtable();
		missionCandyHash.Add( "delay", 1.1f );
		missionCandyHash.Add( "from", 0 );
		missionCandyHash.Add( "to", (float)missionCandy );
		missionCandyHash.Add( "time", 0.6f );
		missionCandyHash.Add( "onupdate", "UpdateMissionCandy" );
		// There is no oncompletetarget, so iTween calls ReadyComplete on the tween's own target,
		// which is this object.
		missionCandyHash.Add( "oncomplete", "ReadyComplete" );
		missionCandyHash.Add( "easeType", "spring" );
		iTween.ValueTo( this.gameObject, missionCandyHash );

		retryBtn.gameObject.SetActiveRecursively( false );
		sendResultBtn.gameObject.SetActiveRecursively( false );
		startBtn.gameObject.SetActiveRecursively( true );
		choiceFriendBtn.gameObject.SetActiveRecursively( false );
		clockParent.transform.localPosition = new Vector3( 74f, 6f, clockParent.transform.localPosition.z );
	}
	//	게임 세팅 후 게임 시작 버튼만 있는 상태로 하기
	public void SetClockStopState () {
		// Turns the timer on at once, without the intro tweens, and sets the same button and clock
		// layout that SetDestScore ends with.
		isStartTimer = true;
		failBg.gameObject.SetActiveRecursively( false );
		destScore.alpha = 1f;
		destCandy.alpha = 1f;
		heartSlot.UpdateHeart();
		retryBtn.gameObject.SetActiveRecursively( false );
		sendResultBtn.gameObject.SetActiveRecursively( false );
		choiceFriendBtn.gameObject.SetActiveRecursively( false );
		startBtn.gameObject.SetActiveRecursively( true );
		birdFail.active = false;
		birdIdle.active = true;
		birdSuccess.active = false;
		clockParent.transform.localPosition = new Vector3( 74, 6, clockParent.transform.localPosition.z );
	}
	//	준비 완료 하면 실행되는 곳
	private void ReadyComplete () {
		//	타이머 스타트
		StartTimer();
		
		// The gauge runs only after a partner has been chosen; in the own-game case only the blink
		// plays.
		if ( isWithPlay ) {
			ShowMissionGauge();
		}
		
		// The goal and candy labels blink between full and 0.1 alpha every 0.2 seconds;
		// ChangeMissionScoreAlpha ends the loop.
		Hashtable blinkHash = new Hashtable();
		blinkHash.Add( "from", 1 );
		blinkHash.Add( "to", 0.1f );
		blinkHash.Add( "time", 0.2f );
		blinkHash.Add( "onupdate", "ChangeMissionScoreAlpha" );
		blinkHash.Add( "easeType", "linear" );
		blinkHash.Add( "looptype", "pingpong" );
		iTween.ValueTo( this.gameObject, blinkHash );
	}
	
	private void ChangeMissionScoreAlpha ( float val ) {
		// Each update where val reaches 1 adds one to the count. Once the count passes 4, the
		// labels stay opaque, and stopping tweens on this object also ends any other tween still
		// running on it, such as the score count.
		if ( val >= 1f ) {
			destScore.alpha = 1f;
			destCandy.alpha = 1f;
			scoreBlinkCount++;
			if ( scoreBlinkCount > 4 ) {
				destScore.alpha = 1f;
				destCandy.alpha = 1f;
				
				iTween.Stop( this.gameObject );
				return;
			}
		}
		
		destScore.alpha = val;
		destCandy.alpha = val;
	}
	
	private void MyPhotoReady ( float val ) {
		myPhotoFrame.transform.localPosition = new Vector3( myPhotoFrame.transform.localPosition.x, val, myPhotoFrame.transform.localPosition.z );
	}
	
	private void FriendPhotoReady ( float val ) {
		friendPhotoFrame.transform.localPosition = new Vector3( friendPhotoFrame.transform.localPosition.x, val, friendPhotoFrame.transform.localPosition.z );
	}
	
	private void UpdateDestScore ( float val ) {
		destScore.text = string.Format( "{0:###,###,###}", (int)val );
		if ( (int)val == 0 ) destScore.text = "0";
	}
	
	private void UpdateMissionCandy ( float val ) {
		// The candy count is shown as "X " followed by the truncated tween value.
		destCandy.text = "X " + (int)val;
		if ( (int)val == 0 ) destCandy.text = "X 0";
	}
	
	private void GotoItemShop ( GameObject ob ) {
		// Sets a 60-second shop time and flags a play-with-friend game before opening the shop,
		// and removes confetti as the other exit handlers do.
		GameData.itemShopTime = 60f;
		GameData.isWithFriendGame = true;
		LobbyMain.instance.SetItemShop();
		RemoveConfetti();
	}
	
	private void StartTimer () {
		isStartTimer = true;
	}

	//	종이 만들기
	private void CreateConfetti () {
		// Makes 100 clones at a random world x from 0 to 639 (int overload), y 960 and z -540.
		// Each is parented under confettiParent so RemoveConfetti can find it.
		for ( int i = 0; i < 100; i++ ) {		
			tk2dAnimatedSprite tmp = (tk2dAnimatedSprite)Object.Instantiate( confetti );
			tmp.transform.position = new Vector3( Random.Range( 0, 640 ), 960f, -540f ) ;
			tmp.transform.parent = confettiParent.transform;
		}
	}
	
	public void RemoveConfetti () {
		// Unity's Destroy takes effect at the end of the frame, so the children can be walked and
		// destroyed in the same loop.
		foreach ( Transform child in confettiParent.transform ) {
			Destroy( child.gameObject );
		}
	}
}
