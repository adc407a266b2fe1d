/*
 * Tests the phone sold in the store. Clicking the shop item within reach adds its price to the
 * till's PriceTotal, the till's PAY event buys it if the money suffices, and the owned phone and
 * its holder then appear. The phone's state is written on save and read on the next start without
 * fresh. A damaged save file falls back to the default, unbought state.
 */
using System.IO;
using Xunit;

public class MokiaTownsmanTests
{
    const string Till = "\"STORE/StoreCashRegister/Register\"";

    /// <summary>The player 'distance' units from the shop item, looking at it, clicks it.</summary>
    static StandIn.Game ClickShopItem(float distance, float money)
    {
        var game = Play.Start();
        // The player stands 'distance' units in +z from a fixed spot beside the item; 1.5 is
        // within reach and 3 is not.
        game.Type("play", $"var PlayerMoney {money}", $"goto -1551.525 5.546 {1181.066 + distance}", "look \"ActivateStore/phone(Clone)\"", "click");
        return game;
    }

    static float Money(StandIn.Game game) => float.Parse(game.Type("var PlayerMoney").Split('=')[1]);

    [Fact]
    public void ThePhoneIsBoughtThroughTheTill()
    {
        var game = ClickShopItem(1.5f, 3000);
        // The price is 2499, so 3000 leaves the 501 checked below; Play.Find throws once the shop
        // item is gone.
        Assert.Contains("2499", game.Type($"fsm {Till} PriceTotal"));
        game.Type($"event {Till} PAY", "wait 0.1");
        Assert.True(Play.Find("phone(Clone)[0]").activeSelf);
        Assert.True(Play.Find("phoneHolder(Clone)").activeSelf);
        Assert.Throws<System.Exception>(() => Play.Find("ActivateStore/phone(Clone)"));
        Assert.Equal(501, Money(game));
    }

    [Fact]
    public void NothingIsBoughtOutOfReachOrWithoutTheMoney()
    {
        var game = ClickShopItem(3, 3000);
        Assert.Contains("= 0", game.Type($"fsm {Till} PriceTotal"));
        game = ClickShopItem(1.5f, 100);
        game.Type($"event {Till} PAY", "wait 0.1");
        Assert.False(Play.Find("phone(Clone)[0]").activeSelf);
        Assert.Equal(100, Money(game));
    }

    [Fact]
    public void TheSaveIsReadOnTheNextLoadAndABadOneGivesTheDefaults()
    {
        var game = ClickShopItem(1.5f, 3000);
        game.Type($"event {Till} PAY", "wait 0.1", "goto 0 0 0");
        // The phone is moved before saving so the reload can be told apart from the default x of
        // -1551.
        Play.Find("phone(Clone)[0]").transform.position = new UnityEngine.Vector3(-1550, 5, 1180);
        game.Type("save");
        Play.Start(fresh: false).Type("play");
        Assert.True(Play.Find("phone(Clone)[0]").activeSelf);
        Assert.Equal(-1550, Play.Find("phone(Clone)[0]").transform.position.x);
        Assert.Throws<System.Exception>(() => Play.Find("ActivateStore/phone(Clone)"));

        // The save file is overwritten with XML that does not parse.
        File.WriteAllText(Path.Combine(Play.SaveDir, "MokiaTownsman.xml"), "<damaged");
        Play.Start(fresh: false).Type("play");
        Assert.False(Play.Find("phone(Clone)[0]").activeSelf);
        Assert.Equal(-1551, Play.Find("phone(Clone)[0]").transform.position.x);
        Play.Start(fresh: true).Type("play");
        Assert.False(Play.Find("phone(Clone)[0]").activeSelf);
    }
}
