using Xunit;
public class SmokeJobTests
{
    [Fact]
    public void QuickStartReachesTheFarmWithTheNewPlayersHud()
    {
        UserData u = Play.NewPlayer();
        Assert.Equal("500", UIStatus.instance.__txt_gold.text);
        Assert.Equal("50", UIStatus.instance.__txt_diamond.text);
        Assert.Equal("1", UIStatus.instance.__txt_lv.text);
    }
}
