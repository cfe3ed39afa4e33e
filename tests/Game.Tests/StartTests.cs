using Xunit;

public class StartTests : PlayTest
{
	[Fact]
	public void LoadingGoesOnToThePlaySceneWithAnEnemyAndTheWallet()
	{
		Assert.Equal("1-1 1/5", TextOf("TextStage"));
		Assert.StartsWith("HP", TextOf("TextHp"));
		Assert.Equal("0", TextOf("TextGold"));
		Assert.NotNull(Singleton<ObjectManager>.Instance.GetBossScript());
	}
}
