/*
 * Checks that the Logo scene fades its logo out, holds it, fades it back in, shows the loading
 * bird and only then asks for the Game scene.
 */
using UnityEngine;
using Xunit;

public class LogoTests
{
	[Fact]
	public void LogoFadesOutAndInThenAsksForTheGameScene()
	{
		string asked = null;
		Host host = new Host(System.IO.TextWriter.Null);
		host.Load("Logo");
		// The hook is set after Load, so only the Logo's later request is recorded.
		EngineHost.onLoadLevel = name => asked = name;
		tk2dSprite logo = GameObject.Find("logo").GetComponent<tk2dSprite>();
		GameObject bird = GameObject.Find("Logo").transform.Find("loadingBird").gameObject;
		host.Wait(0.6f);
		Assert.False(bird.active);
		Assert.Equal(0f, logo.color.a, 2);
		host.Wait(1.3f);
		Assert.Equal(0f, logo.color.a, 2);
		Assert.Null(asked);
		host.Wait(0.7f);
		Assert.Equal(1f, logo.color.a, 2);
		Assert.Equal("Game", asked);
		Assert.True(bird.active);
	}
}
