using System;
using System.Threading;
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
}
