/*
 * Scripts a boot from a fresh data folder and checks that scene 2 loads without exceptions.
 */
using Xunit;

public class BootTests
{
	[Fact]
	public void SplashHandsOverToTheGameScene() {
		StartRun run = StartRun.Run(StartRun.NewDataFolder(), "wait 5", "screen", "quit");
		Assert.Contains("scene 2", run.output);
		Assert.DoesNotContain("[Exception]", run.errors);
	}
}
