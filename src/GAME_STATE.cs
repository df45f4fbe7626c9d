/// <summary>
/// The screen the game is on (GameData.gameState), from the logo through the lobby screens to the game and its results.
/// </summary>
public enum GAME_STATE {
	NONE, LOGO, TITLE, KAKAOLOGIN, RANKING, LASTWEEKRANKING, MESSAGE, GIFT, INVITEFRIEND, SETTING, ITEMSHOP,
	COOKIESHOP, GOLDSHOP, HEARTSHOP, GAME, RESULT, LEVELUP, RANKUP, WITHFRIEND, CHOICE_COOPFRIEND, WITHFIREND_RESULT
}
