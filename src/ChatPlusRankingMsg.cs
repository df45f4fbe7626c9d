/// <summary>
/// Text pieces that GameData.GetRankingString joins into a ranking message; LAST_MSG takes the
/// first and last nicknames.
/// </summary>
public class ChatPlusRankingMsg
{
	public const string INTRO_MSG = "우리들만의 불꽃 튀는 캔디팡 한판 승부!\n\n";
	public const string RANK_UNIT = "위";
	public const string SCORE_UNIT = "점";
	public const string EMT_CRY = "(눈물)";
	public const string LAST_MSG = "{0}님에겐 축하를, {1}님에겐 위로를!!\n이대로 끝내기 아쉽죠?\n\n자 한판 더 캔디캔디~~";
}
