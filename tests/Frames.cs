using System;
using System.Threading;
using UnityEngine;
using Xunit;

static class Frames
{
	/// <summary>
	/// Runs frames until <paramref name="done"/>, at most about four times real-time pace: the game's own
	/// server timeouts count frame time, so a loopback reply must still come in well inside them.
	/// </summary>
	public static void Until(Host host, Func<bool> done)
	{
		for (int i = 0; i < 6000 && !done(); i++) { host.Frame(); Thread.Sleep(4); }
		Assert.True(done());
	}

	/// <summary>A non-public instance field's value, read as the test needs it.</summary>
	public static object Field(object o, string name) { return o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o); }

	public static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	/// <summary>The open popup's text: with LogIn's labels, the name of its confirm type.</summary>
	public static string Popup()
	{
		ErrorPopUp popup = LobbyMain.instance.errorPopUp;
		return popup.gameObject.active && popup.errorText.gameObject.active ? popup.errorText.text : null;
	}

	/// <summary>
	/// Logs in from the title. Each popup's text is set to its confirm type's name, then <paramref name="seed"/>
	/// changes the player's server record (the gifts are taken out unless <paramref name="keepGifts"/>).
	/// </summary>
	public static GameServerStub.User LogIn(Host host, Action<GameServerStub.User> seed, bool keepGifts = false)
	{
		host.Load("Logo");
		Until(host, () => GameObject.Find("kakaoLogInBtn") != null);
		string[] texts = LobbyMain.instance.errorPopUp.commandString;
		for (int i = 0; i < texts.Length; i++) texts[i] = ((CONFIRM_TYPE)i).ToString();
		GameServerStub.User me = SceneTable.server.users["10000000000000000"];
		if (!keepGifts) me.msgs.RemoveAll(m => m.code.StartsWith("GOLD") || m.code.StartsWith("SYSTEM"));
		seed(me);
		host.Command("click kakaoLogInBtn");
		Until(host, () => GameObject.Find("MainTitleBar") != null);
		return me;
	}
}
