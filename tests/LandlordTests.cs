using RentApartment;
using StandIn;
using Xunit;

public class LandlordTests
{
    /// <summary>
    /// Far lies 81.47 units along x from the landlord's spot; tests wait out days there, away from
    /// him.
    /// </summary>
    internal const string AtLandlord = "goto -1281.47 1 1083.2", Keys = "look \"npcLandlord(Clone)/keysTrigger\"", Far = "goto -1200 1 1083";
    static Landlord Landlord => Play.Get<Landlord>("npcLandlord(Clone)");
    internal static ApartmentController Apartment => Play.Get<ApartmentController>("HouseController");

    /// <summary>A new game by day, the flat rented on day 1 with the money given.</summary>
    internal static Game Rent(float money = 2000)
    {
        var game = Play.Start();
        // Pressing Drunk at the landlord accepts his offer, as RentingGivesTheKeys shows; Finger
        // refuses it.
        game.Type("newgame", $"var PlayerMoney {money}", AtLandlord, "press Drunk", Keys, "click");
        return game;
    }

    /// <summary>Steps the day one at a time, as the game does, up to the day given.</summary>
    internal static void Days(Game game, int to)
    {
        // The loop starts from the current day plus one, so a target at or before today types
        // nothing. The wait after each day lets the game act on it before the next.
        for (int day = int.Parse(game.Var("GlobalDay")) + 1; day <= to; day++) game.Type($"var GlobalDay {day}", "wait 0.1");
    }

    [Fact]
    public void RentingGivesTheKeys()
    {
        var game = Play.Start();
        game.Type("newgame", "var PlayerMoney 2000", AtLandlord);
        Assert.Equal("Hello, are you interested in renting my apartment?", game.Var("GUIsubtitle"));
        game.Type("press Drunk");
        // 2000 - 1350 leaves the 650 checked below.
        Assert.Equal("Very nice, here you go, that will be 1350 marks please", game.Var("GUIsubtitle"));
        game.Type(Keys);
        Assert.Equal("rent apartment for a week and take keys, 1350mk", game.Var("GUIinteraction"));
        game.Type("click");
        Assert.Equal("650", game.Var("PlayerMoney"));
        Assert.Equal("Don't forget to pay the rent next week, I'll be here when it's time", game.Var("GUIsubtitle"));
        Assert.True(Apartment.keys);
        Assert.True(Play.Find("Sleep(Clone)").activeSelf);
        Assert.True(Play.Find("SAVEGAME(Clone)").activeSelf);
        // On day 2 the landlord's body is hidden until rent is due again.
        Days(game, 2);
        Assert.False(Play.Find("npcLandlord(Clone)/bodymesh").activeSelf);
    }

    [Fact]
    public void TheWeeklyRentIsPaid()
    {
        var game = Rent();
        game.Type(Far);
        // Rent taken on day 1 falls due a week later, on day 8, when the landlord shows again.
        // Paying 1350 out of 1400 leaves 50 and resets the late-day count.
        Days(game, 8);
        Assert.True(Play.Find("npcLandlord(Clone)/bodymesh").activeSelf);
        game.Type("var PlayerMoney 1400", AtLandlord);
        Assert.Equal("Hello, please pay the rent for this week", game.Var("GUIsubtitle"));
        game.Type(Keys, "click");
        Assert.Equal("Thank you", game.Var("GUIsubtitle"));
        Assert.Equal("50", game.Var("PlayerMoney"));
        Assert.Equal(0, Landlord.billsDayCount);
        Assert.True(Landlord.billsPaid);
    }

    [Fact]
    public void UnpaidRentChangesTheLockAndTheKeysCostMore()
    {
        var game = Rent();
        game.Type(Far);
        // By day 11, with the rent unpaid and the player away, the lock is changed: the keys go
        // and 350 is added, so renting again costs 1350 + 350 = 1700.
        Days(game, 11);
        Assert.True(Landlord.changedLock);
        Assert.False(Apartment.keys);
        Assert.Equal(350, Landlord.extraPrice);
        game.Type(AtLandlord);
        Assert.StartsWith("I changed the locks because you wouldn't pay the rent", game.Var("GUIsubtitle"));
        // The second line follows a little over five seconds after the first.
        game.Type("wait 5.1");
        Assert.Equal("If I don't find anyone willing to live here in a week you can rent it again... But you better pay!", game.Var("GUIsubtitle"));
        game.Type(Far);
        // Day 18 is a week after the lock change, when the flat can be rented again.
        Days(game, 18);
        game.Type(AtLandlord, "press Drunk");
        Assert.Equal("I had to change the lock so you'll pay for it!", game.Var("GUIsubtitle"));
        game.Type(Keys);
        Assert.Equal("rent apartment for a week and take keys, 1700mk", game.Var("GUIinteraction"));
        game.Type("var PlayerMoney 1700", "click");
        Assert.Equal(0, Landlord.billsDayCount);
    }

    [Fact]
    public void SleepingInTheFlatUnpaidGetsThePlayerEvicted()
    {
        var game = Rent();
        // The player is parented to the flat's bed pivot with SleepEyes on, which the mod takes as
        // sleeping there.
        game.Type("goto -1282.23 0.9 1078.32", "parent PLAYER \"Sleep(Clone)/SleepTrigger/PlayerPivot\"", "set SleepEyes on");
        Days(game, 11);
        // Asleep on day 11, the tenant is evicted instead of locked out: the keys go but
        // changedLock stays false, and the bed is moved to z 1084.781.
        Assert.True(Landlord.kickedOut);
        Assert.False(Apartment.keys);
        Assert.False(Landlord.changedLock);
        Assert.Equal(1084.781f, Play.Find("Sleep(Clone)").transform.position.z, 3);
        // Once the player is awake the moved bed is hidden. The eviction line still greets the
        // player on day 12, and the lock is not changed.
        game.Type("parent PLAYER none", "set SleepEyes off", "wait 0.1");
        Assert.False(Play.Find("Sleep(Clone)").activeSelf);
        game.Type(AtLandlord);
        Assert.StartsWith("I had to drag your ass out of my house", game.Var("GUIsubtitle"));
        game.Type(Far);
        Days(game, 12);
        game.Type(AtLandlord);
        Assert.False(Landlord.changedLock);
        Assert.StartsWith("I had to drag your ass out of my house", game.Var("GUIsubtitle"));
    }

    [Fact]
    public void ReturningTheKeysMovesOut()
    {
        var game = Rent();
        game.Type("goto -1285.19 1.2 1081.3", "look \"tableHall(Clone)/placeKeysTrigger\"");
        Assert.Equal("return keys and move out", game.Var("GUIinteraction"));
        game.Type("click");
        Assert.False(Apartment.keys);
        Assert.False(Play.Find("Sleep(Clone)").activeSelf);
        Assert.False(Play.Find("SAVEGAME(Clone)").activeSelf);
    }

    [Fact]
    public void BurningTheHouseDownLosesTheFlat()
    {
        var game = Rent();
        // The fire is lit in the home's kitchen (the YARD house, not the flat); by the time the
        // landlord speaks, the keys are gone.
        game.Type("goto -1260 1 1083", "set \"YARD/Building/HOUSEFIRE/Kitchen/1\" on", AtLandlord);
        Assert.Equal("I'll never rent my apartment to the idiot that burns his house down!", game.Var("GUIsubtitle"));
        Assert.False(Apartment.keys);
    }

    [Fact]
    public void LateDaysAreCarriedIntoTheNextWeek()
    {
        // 3000 leaves 1650 after the first rent, enough for the second.
        var game = Rent(3000);
        game.Type(Far);
        Days(game, 10);
        game.Type(AtLandlord, Keys, "click");
        // Rent is paid on day 10, two days after it fell due on day 8, so 2 late days are kept for
        // the next week.
        Assert.Equal(2, Landlord.billsDayCount);
    }

    [Fact]
    public void NoLockChangeNearbyAndNoEvictionAwake()
    {
        var game = Rent();
        // This is the bed's spot, but the player is awake, unparented and near the flat rather
        // than at Far, so by day 12 neither a lock change nor an eviction happens.
        game.Type("goto -1282.23 1 1078.32");
        Days(game, 12);
        Assert.False(Landlord.changedLock);
        Assert.False(Landlord.kickedOut);
        Assert.True(Apartment.keys);
    }

    [Fact]
    public void RefusingOrTooLittleMoneyGetsNoKeys()
    {
        // 100 is below the 1350 asked, so the click gets no keys.
        var game = Rent(100);
        Assert.Equal("You don't have enough money! Come talk to me when you're less poor", game.Var("GUIsubtitle"));
        Assert.False(Apartment.keys);
        game = Play.Start();
        game.Type("newgame", AtLandlord, "press Finger");
        Assert.Equal("Go learn some manners and stop being an annoying prick", game.Var("GUIsubtitle"));

        game = Rent();
        game.Type(Far);
        Days(game, 8);
        // Paying with 1000 when 1350 is due: the landlord takes the keys and all the money,
        // leaving 0.
        game.Type("var PlayerMoney 1000", AtLandlord, Keys, "click");
        Assert.Equal("What is this? You don't have enough money! Give me back my keys and I'll also take that", game.Var("GUIsubtitle"));
        Assert.False(Apartment.keys);
        Assert.Equal("0", game.Var("PlayerMoney"));
    }
}
