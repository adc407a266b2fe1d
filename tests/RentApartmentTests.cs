/*
 * Tests for the rent apartment mod. The first class checks that SaveUtility writes a file that is
 * not plain serialized XML, reads the values back, and falls back to a new default object when the
 * file can't be read. The second class drives a running game through typed console commands. It
 * checks what a new game builds in the flat, what a save restores on the next start, how the
 * ResetBox setting behaves and what a burnt house leaves behind. Play.Start(fresh: false) is used
 * where a test needs the save from an earlier start to still be on disk.
 */
using System.IO;
using RentApartment;
using UnityEngine;
using Xunit;

public class RentApartmentTests
{
    [Fact]
    public void SaveIsEncryptedReadBackAndADamagedFileGivesAFreshOne()
    {
        Play.Start();
        SaveUtility.Save(new SaveData { hasKeys = true, billsDayCount = 4, boxPos = new Vector3(1, 2, 3) });
        string file = Path.Combine(Play.SaveDir, "RentApartment.xml");
        // The type name would show up in plain XML serialization, so its absence shows that the
        // stored text has been transformed.
        Assert.DoesNotContain("SaveData", File.ReadAllText(file));
        var data = SaveUtility.Load<SaveData>();
        Assert.True(data.hasKeys);
        Assert.Equal(4, data.billsDayCount);
        Assert.Equal(2f, data.boxPos.y);

        // Overwriting the file with unreadable text makes Load return a fresh SaveData, so the
        // fields come back as defaults, with lastUpdateDay at 10 rather than 0.
        File.WriteAllText(file, "damaged");
        data = SaveUtility.Load<SaveData>();
        Assert.False(data.hasKeys);
        Assert.Equal(10, data.lastUpdateDay);
    }
}

public class RentApartmentWorldTests
{
    /// <summary>
    /// Evaluated on each access, so it finds the landlord in whichever game is currently started.
    /// </summary>
    static Landlord Landlord => Play.Get<Landlord>("npcLandlord(Clone)");

    [Fact]
    public void ANewGameFurnishesTheFlat()
    {
        var output = Play.Start().Type("newgame");
        Assert.Contains("Savefile not found, mod is already reset.", output);
        // Play.Find throws when nothing matches, so the throw proves that the placeholder object
        // was removed.
        Assert.Throws<System.Exception>(() => Play.Find("Placeholders"));
        // Each of the six lights, told apart by its index suffix, must be placed left of x =
        // -1280.
        for (int i = 0; i < 6; i++) Assert.True(Play.Find($"LIGHT(Clone)[{i}]").transform.position.x < -1280);
        Assert.True(Play.Find("DoorFront/door(Clone)").activeSelf);
        Assert.False(Play.Find("DoorRear/door_old").activeSelf);
        Assert.True(Play.Find("DoorRear/door2(Clone)").activeSelf);
        Assert.Equal(1, Play.Find("WC(Clone)").transform.childCount);
        Assert.NotNull(Play.Find("WC(Clone)/Shower"));
        Assert.Equal(-7.87f, Play.Find("Cardboard Box(Clone)").transform.position.x, 3);
        Assert.Equal(1082.11f, Landlord.transform.position.z, 3);
        Assert.True(Play.Find("npcLandlord(Clone)/bodymesh").activeSelf);
        Assert.False(Play.Find("Sleep(Clone)").activeSelf);
        Assert.False(Play.Find("SAVEGAME(Clone)").activeSelf);
    }

    [Fact]
    public void TheSaveIsReadBackOnTheNextLoad()
    {
        var game = Play.Start();
        // Switches only the third light on and sets the day to 5, and the short wait lets the game
        // act on both before the save.
        game.Type("newgame", "fsm \"LIGHT(Clone)[2]/switch_drunkhouse\" Switch true", "var GlobalDay 5", "wait 0.1");
        Play.Find("Cardboard Box(Clone)").transform.position = new Vector3(-8, 0, 12);
        game.Type("save");
        // Starting with fresh: false keeps the file written by save, so play loads it.
        Play.Start(fresh: false).Type("play");
        for (int i = 0; i < 6; i++)
        {
            // Only index 2 should come back switched on, with its bulb glass using the lit
            // material and the others the plain glass.
            Assert.Equal(i == 2, Play.Get<PlayMakerFSM>($"LIGHT(Clone)[{i}]/switch_drunkhouse").FsmVariables.GetFsmBool("Switch").Value);
            Assert.Equal(i == 2 ? "lightsOn.mat" : "Glass.mat", Play.Get<MeshRenderer>($"LIGHT(Clone)[{i}]/light_bulb/glass").material.name);
        }
        Assert.Equal(5, Landlord.lastUpdateDay);
        Assert.Equal(12f, Play.Find("Cardboard Box(Clone)").transform.position.z, 3);
    }

    [Fact]
    public void ANewGameRemovesTheSave()
    {
        Play.Start().Type("play", "save");
        Assert.Contains("Savefile found and deleted", Play.Start(fresh: false).Type("newgame"));
        Assert.False(File.Exists(Path.Combine(Play.SaveDir, "RentApartment.xml")));
    }

    [Fact]
    public void ResetBoxWorksInTheGameOnly()
    {
        var game = Play.Start();
        // Before play, the setting only answers with a refusal.
        Assert.Contains("Can't reset the box position here.", game.Type("setting PridevelRentApartment ResetBox"));
        game.Type("play");
        var box = Play.Find("Cardboard Box(Clone)").transform;
        box.position = new Vector3(0, 0, 0);
        Assert.Contains("Box position reset to closet in parent's bedroom.", game.Type("setting PridevelRentApartment ResetBox"));
        Assert.Equal(14.28f, box.position.z, 3);
    }

    [Fact]
    public void ABurntHouseLeavesTheFlatUnfurnished()
    {
        // Turning a kitchen fire object on and saving makes the next load treat the house as
        // burnt.
        Play.Start().Type("play", "set \"HOUSEFIRE/Kitchen/1\" on", "save");
        Play.Start(fresh: false).Type("play");
        Assert.True(Play.Get<ApartmentController>("HouseController").houseBurnt);
        Assert.NotNull(Play.Find("npcLandlord(Clone)"));
        // The landlord is still spawned, but neither the lights nor the box are.
        Assert.Throws<System.Exception>(() => Play.Find("LIGHT(Clone)"));
        Assert.Throws<System.Exception>(() => Play.Find("Cardboard Box(Clone)"));
    }
}
