/*
 * Holds fixed status texts, message templates and a table that maps error codes to a message and a
 * level. getErrStr looks a code up in that table and falls back to a shared "UNKNOWN" entry with
 * level 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace lormevex
{
	public class ServerStateMsg
	{
		public static string KAKAO_LOGIN_CHECK = "카카오톡\n 로그인 체크중";
		public static string KAKAO_LOGIN = "카카오톡\n 로그인 중";
		public static string KAKAO_GET_MYINFO = "카카오톡에서\n 내정보 가져오는중";
		public static string KAKAO_GET_FREINDS_LIST = "카카오톡에서\n 친구목록 조회중";
		public static string KAKAO_LOGOUT = "카카오톡에 로그인해주세요";

		public static string GAME_SEVER_AUTH = "게임서버에 인증중";
		public static string GAME_SEVER_INIT = "게임서버 준비중";
	}

	public class MsgString
	{
		/// <summary>
		/// The {from} and {to} placeholders stay in the text and must be replaced before the
		/// message is shown.
		/// </summary>
		public static string INVITE_DEFAULT = "{from}님이 {to}님을 캔디팡으로 초대합니다.";
		public static string SENDLIFE_DEFAULT = "{from}님이 {to}님께 하트를 보냈습니다.";
	}

	public class ErrorMsgString
	{
		/// <summary>
		/// Returned for every unknown code. It is one shared instance, so changing its fields
		/// affects every later caller.
		/// </summary>
		public static ErrMsg DEFAULT_ERR = new ErrMsg ("UNKNOWN", 0);
		/// <summary>
		/// Keys must stay unique, because a duplicate key in this initializer throws when the type
		/// is first used. Levels in this table range from 0 to 5.
		/// </summary>
		public static Dictionary<int, ErrMsg> msgDic = new Dictionary<int, ErrMsg>(){
			{-1, new ErrMsg("에러가 생겼습니다 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요. ", 4)},
			{100, new ErrMsg("인증 에러가 발생했어요 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{101, new ErrMsg("잘못된 요청 오류입니다 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{102, new ErrMsg("인증 체크가 잘못되었습니다 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{103, new ErrMsg("서버가 업데이트 되었습니다.\n게임을 종료 하오니\n다시 접속해 주시기 바랍니다.", 4)},
			{104, new ErrMsg("새버전이 나왔어요.\n게임을 종료하고\n업데이트 하러 가시겠습니까?", 3)},
			{105, new ErrMsg("연결에 실패했어요 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{106, new ErrMsg("잘못된 사용자 아이디 입니다 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{107, new ErrMsg("잘못된 요청입니다 ㅠㅠ\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{108, new ErrMsg("내부 연산 에러가 발생하였습니다.\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{109, new ErrMsg("게임 초기화중 에러가 발생하였습니다.\n게임을 종료 하겠습니다\n다시 접속해 주세요.", 4)},
			{151, new ErrMsg("결제에 문제가 생겼어요.\n고객센터로 문의 부탁드립니다.", 5)},
			{152, new ErrMsg("결제 정보 업데이트에 실패했어요.\n고객센터로 문의 부탁드립니다.", 5)},

			{99, new ErrMsg("잠시 수정작업 중입니다 . 잠시 후 다시 접속해 주세요.", 4)},
			{110, new ErrMsg("로그인이 잘 안되고 있어요 ㅠㅠ 재인증을 시도합니다.", 2)},
			{111, new ErrMsg("인터넷이 불안해요 ㅠㅠ, 재인증을 시도합니다.", 2)},
			{140, new ErrMsg("문제가 발생하여 게임을 종료합니다 ㅠㅠ 다시 시도해 주세요.", 4)},
			{160, new ErrMsg("문제가 발생하여 게임을 종료합니다 ㅠㅠ 다시 시도해 주세요.", 4)},

			{600, new ErrMsg("데이터 수정 에러.", 4)},
			{700, new ErrMsg("게임 진행중 에러가 발생했습니다.\n다시 시도해 주세요.", 1)},
			{720, new ErrMsg("하트가 부족해요 ㅠㅠ", 1)},
			{721, new ErrMsg("아이템 정보가 잘못되었어요.", 1)},
			{722, new ErrMsg( "하트가 부족해요 ㅠㅠ", 1)},
			{723, new ErrMsg("코인이 부족해요 ㅠㅠ", 1)},
			{725, new ErrMsg("사용할수 없는 아이템입니다.", 1)},
			{731, new ErrMsg("캔디가 부족해요 ㅠㅠ", 1)},
			{732, new ErrMsg("금화가 부족해요 ㅠㅠ", 1)},
			{750, new ErrMsg("잠시후 다시 보내세요.", 1)},
			{751, new ErrMsg("lifeMsgCode", 1)},

			{780, new ErrMsg("초대에 실패했어요 ㅠㅠ\n다시 시도 하겠습니다.", 1)},

			{790, new ErrMsg("이벤트 처리에 실패.", 0)},

			{5001, new ErrMsg("게임종류가 잘못되었어요.\n고객센터로 문의주세요.", 5)},
			{5002, new ErrMsg("잘못된 결제 정보입니다. \n고객센터로 문의주세요.",0)},
			{5003, new ErrMsg("잘못된 결제 아이템입니다. \n고객센터로 문의주세요.",5)},
			{5004, new ErrMsg("주문정보가 잘못되었습니다. \n고객센터로 문의주세요.",5)},
			{5005, new ErrMsg("로그 기록에 문제가 있습니다. \n고객센터로 문의주세요.",5)},
			{5006, new ErrMsg("금화 갱신에 문제가 있습니다. \n고객센터로 문의주세요.",5)},
			{5007, new ErrMsg("결제 완료가 되지 않았어요 ㅠㅠ \n고객센터로 문의주세요.",5)},

			{752, new ErrMsg("하트보내기에 실패하였습니다.", 1)},
			{112, new ErrMsg("사용이 제한된 계정입니다.\n고객센터로 문의바랍니다.", 5)},

			{6001, new ErrMsg("ERRLEVEL_1", 1)},
			{6002, new ErrMsg("ERRLEVEL_2", 2)},
			{6003, new ErrMsg("ERRLEVEL_3", 3)},
			{6004, new ErrMsg("ERRLEVEL_4", 4)},
			{6005, new ErrMsg("ERRLEVEL_5", 5)},

			{10001, new ErrMsg("인터넷환경이 불안정해요 ㅠㅠ\n게임을 종료 합니다.", 4)},
			{10000, new ErrMsg("통신 문제로 데이터가 오지 않아\n게임을 종료합니다.", 4)},
			{10002, new ErrMsg("보안상 문제가 발생하여\n 게임을 종료 합니다. \n죄송합니다.", 4)},
			{10003, new ErrMsg("너무 많은 요청이 있습니다.\n잠시후 다시 시도해주세요.", 4)},
			{10004, new ErrMsg("네트워크 연결이 끊겨있습니다.", 4)}

		};

		public static ErrMsg getErrStr (int ErrCode)
		{
			// Returns the stored instance itself, not a copy.
			if (msgDic.ContainsKey (ErrCode)) {
				return msgDic [ErrCode];
			}
			return DEFAULT_ERR;
		}
	}

	/// <summary>
	/// Pairs the display text with the level that the table assigns to it.
	/// </summary>
	public class ErrMsg
	{
		public string msg = string.Empty;
		public int errlevel;
		public ErrMsg (string _msg, int level)
		{
			msg = _msg;
			errlevel = level;
		}
	}
}
