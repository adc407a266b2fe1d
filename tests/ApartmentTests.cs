using HutongGames.PlayMaker;
using RentApartment;
using StandIn;
using UnityEngine;
using Xunit;

public class ApartmentTests
{
    /// <summary>
    /// Box and Knob keep their quotes for use inside commands; Knob.Trim('"') strips them where
    /// Play.Find needs a plain path. AtHomeBox is a goto to a spot at the home from which the box
    /// can be looked at and used.
    /// </summary>
    const string Box = "\"Cardboard Box(Clone)\"", AtHomeBox = "goto -7.87 0.5 13.5", Knob = "\"livingRoom(Clone)/oldTvKnob1\"";

    /// <summary>The player carries the box to the place given and puts it down there, 0.8 units ahead.</summary>
    static void Carry(Game game, string place) => game.Type($"parent {Box} PLAYER", place, $"parent {Box} none", $"look {Box}");

    /// <summary>Puts the player 0.7 units from the object, looking at it.</summary>
    static Game Near(Game game, string path)
    {
        // Only z is offset, so the player always stands on the +z side of the object whatever way
        // it faces; look then turns the view to it.
        var p = Play.Find(path).transform.position;
        game.Type($"goto {p.x} {p.y} {p.z + 0.7f}", $"look \"{path}\"");
        return game;
    }

    /// <summary>
    /// An expression-bodied property, so each read finds the box again; after a new Play.Start it
    /// sees the new game's box, not the old one.
    /// </summary>
    static Movebox Movebox => Play.Get<Movebox>("Cardboard Box(Clone)");

    [Fact]
    public void TheBoxTakesTheBelongingsToTheFlatAndBack()
    {
        var game = LandlordTests.Rent();
        game.Type(AtHomeBox, $"look {Box}");
        Assert.Equal("pack up objects", game.Var("GUIinteraction"));
        // Use at home with the keys packs: each listed object goes inactive and the closed box
        // mesh shows.
        game.Type("press Use");
        foreach (var thing in new[] { "LIVINGROOM/Telephone", "LOD_livingroom/MAP", "BEDROOM1/COMPUTER", "Poster1", "Poster3", "SCALE", "parts magazine(itemx)" })
            Assert.False(Play.Find(thing).activeSelf, thing);
        // The clock is moved rather than hidden: packing sets its local y to -30.
        Assert.Equal(-30, Play.Find("SuomiClock").transform.localPosition.y);
        Assert.True(Play.Find("Cardboard Box(Clone)/closedmesh").activeSelf);

        // This spot is 1.1 units in z from the Apartments node at (-1284, 0, 1080), inside the
        // zone where the box offers retrieval.
        Carry(game, "goto -1284 1 1081.1");
        Assert.Equal("retrieve objects", game.Var("GUIinteraction"));
        game.Type("press Use");
        Assert.True(Play.Find("Telephone").activeSelf);
        // Retrieved, the telephone leaves the LIVINGROOM hierarchy for the scene root and stands
        // at z 1080.1 in the flat, and the clock comes to 1077.971.
        Assert.Equal(1080.1f, Play.Find("Telephone").transform.position.z, 3);
        Assert.Null(Play.Find("Telephone").transform.parent);
        Assert.Equal(1077.971f, Play.Find("SuomiClock").transform.position.z, 3);
        Assert.True(Play.Find("Cardboard Box(Clone)/openmesh").activeSelf);

        // Use at the flat now packs again, so the box is carried home full.
        game.Type("press Use");
        Carry(game, AtHomeBox);
        game.Type("press Use");
        // Unpacking at home puts each object back under its old parent at its stub position: the
        // telephone, made at local origin under LIVINGROOM at z 8, is back at z 8, and the clock
        // is back at its z 10.
        Assert.Equal("LIVINGROOM", Play.Find("Telephone").transform.parent.name);
        Assert.Equal(8, Play.Find("Telephone").transform.position.z, 3);
        Assert.Equal(10, Play.Find("SuomiClock").transform.position.z, 3);
    }

    [Fact]
    public void EachZoneOffersItsBoxAction()
    {
        // Without renting, the box at the flat offers nothing and Use packs nothing.
        var game = Play.Start();
        game.Type("newgame", AtHomeBox);
        Carry(game, "goto -1284 1 1081.1");
        Assert.Equal("", Movebox.interactionText);
        game.Type("press Use");
        Assert.False(Movebox.hasStuff);

        game = LandlordTests.Rent();
        // The short wait lets the box refresh its text after packing; at home a full box then
        // offers to put the things back.
        game.Type(AtHomeBox, $"look {Box}", "press Use", "wait 0.1");
        Assert.Equal("retrieve objects", Movebox.interactionText);
        Carry(game, "goto -1284 1 1081.1");
        game.Type("press Use", "wait 0.1");
        Assert.Equal("pack up objects", Movebox.interactionText);
        Carry(game, AtHomeBox);
        // Once the belongings are in the flat the box is empty, so at home it offers nothing.
        Assert.Equal("", Movebox.interactionText);
    }

    [Fact]
    public void TheBelongingsFollowTheKeysAndTheBillsComeBack()
    {
        var game = LandlordTests.Rent();
        // Costs 5 and 7 are set before the player comes to the flat; arriving with the keys then
        // moves the mailbox, TV programs and murderer spawn to the flat and hides the mailbox
        // clone.
        game.Type("fsm Systems/ElectricityBills TotalCost 5", "fsm Systems/PhoneBills TotalCost 7", "goto -1200 1 1083", LandlordTests.AtLandlord);
        Assert.Equal(1104.16f, Play.Find("PlayerMailBox").transform.position.z, 3);
        Assert.Equal(1074.045f, Play.Find("TV_Programs").transform.position.z, 3);
        Assert.Equal(1079.354f, Play.Find("MurdererSpawn").transform.position.z, 3);
        Assert.False(Play.Find("PlayerMailBox(Clone)").activeSelf);
        var elec = Play.Get<PlayMakerFSM>("Systems/ElectricityBills").FsmVariables;
        var phone = Play.Get<PlayMakerFSM>("Systems/PhoneBills").FsmVariables;
        // While the player lives in the flat, both cutoffs are pushed to infinity.
        Assert.Equal(Mathf.Infinity, elec.GetFsmFloat("NextCutoff").Value);
        Assert.Equal(Mathf.Infinity, phone.GetFsmFloat("NextCutoff").Value);
        Assert.True(Play.Get<MeshRenderer>("tableHall(Clone)").enabled);

        elec.GetFsmFloat("TotalCost").Value = 20;
        phone.GetFsmFloat("TotalCost").Value = 3;
        // Leaving for the Far spot undoes the handover: the objects go back, the cutoffs return to
        // the stub's 1000 and 2000, and each total gains the cost set before arrival, 20 + 5 = 25
        // and 3 + 7 = 10.
        game.Type("goto -1200 1 1083");
        Assert.Equal(0, Play.Find("PlayerMailBox").transform.position.z, 3);
        Assert.True(Play.Find("PlayerMailBox(Clone)").activeSelf);
        Assert.Equal(1000, elec.GetFsmFloat("NextCutoff").Value);
        Assert.Equal(2000, phone.GetFsmFloat("NextCutoff").Value);
        Assert.Equal(25, elec.GetFsmFloat("TotalCost").Value);
        Assert.Equal(10, phone.GetFsmFloat("TotalCost").Value);
        Assert.False(Play.Get<MeshRenderer>("tableHall(Clone)").enabled);
    }

    static Quaternion Swing(string hinge) => Play.Find(hinge).transform.localRotation;

    [Fact]
    public void ADoorOpensAndClosesWithTheKeys()
    {
        var game = LandlordTests.Rent();
        const string door = "DoorFront/door(Clone)/doorTrigger", fridge = "fridgeDoor/doorTrigger";
        // Swing reads the local rotation of the hinge object itself, DoorFront or the kitchen
        // pivot, not of the clicked trigger. The front door turns 90 degrees about z within two
        // seconds, and the fridge turns 100 degrees about y within one.
        Near(game, door).Type("click", "wait 2");
        Assert.Equal(90, Swing("DoorFront").eulerAngles.z, 1);
        Near(game, door).Type("click", "wait 2");
        Assert.Equal(0, Swing("DoorFront").eulerAngles.z, 1);

        Near(game, fridge).Type("click", "wait 1");
        Assert.Equal(100, Swing("kitchen(Clone)/pivot").eulerAngles.y, 1);
        Near(game, fridge).Type("click", "wait 1");
        Assert.Equal(0, Swing("kitchen(Clone)/pivot").eulerAngles.y, 1);
    }

    [Fact]
    public void ADoorIgnoresClicksWhileMovingOrWithoutKeys()
    {
        var game = LandlordTests.Rent();
        // The second click, 0.2 seconds in, falls while the door is still turning and is ignored,
        // so the door still ends open at 90.
        Near(game, "DoorFront/door(Clone)/doorTrigger").Type("click", "wait 0.2", "click", "wait 2");
        Assert.Equal(90, Swing("DoorFront").eulerAngles.z, 1);
        Assert.True(Play.Get<NoPlaymakerDoor>("DoorFront/door(Clone)").open);

        game = Play.Start();
        game.Type("newgame");
        // A new game without renting: the click leaves the door shut.
        Near(game, "DoorFront/door(Clone)/doorTrigger").Type("click", "wait 2");
        Assert.Equal(0, Swing("DoorFront").eulerAngles.z, 1);
    }

    [Fact]
    public void TheKnobTunesTheOldTv()
    {
        var game = Play.Start();
        // With RallyDay on, one notch of the knob gives static, its light and its sound. RallyCar0
        // moves at once from its stub x of 0 to 150, while RallyCar1 stays at 10 until about 60
        // seconds later, when it reaches 160.
        game.Type("newgame", "var RallyDay true", "goto -1285.7 0.7 1074.8", $"look {Knob}", "scroll 1");
        var screen = Play.Get<MeshRenderer>("livingRoom(Clone)/oldTvScreen");
        Assert.Equal("static", screen.material.name);
        Assert.True(Play.Get<Light>("livingRoom(Clone)/staticLight").enabled);
        Assert.True(Play.Get<AudioSource>("livingRoom(Clone)").isPlaying);
        Assert.Equal(150, Play.Find("RallyCar0").transform.localPosition.x);
        Assert.Equal(10, Play.Find("RallyCar1").transform.localPosition.x);
        game.Type("wait 60.1");
        Assert.Equal(160, Play.Find("RallyCar1").transform.localPosition.x);
        // Turning RallyDay off and waiting does not put RallyCar0 back; it stays at 150.
        game.Type("var RallyDay false", "wait 150");
        Assert.Equal(150, Play.Find("RallyCar0").transform.localPosition.x);
    }

    [Fact]
    public void TheKnobIsOffAtZeroShowsThePictureFrom170To140AndStaticElsewhere()
    {
        var game = Play.Start();
        game.Type("newgame", "goto -1285.7 0.7 1074.8", $"look {Knob}");
        var open = Play.Get<PlayMakerFSM>("Switch(Clone)").FsmVariables.GetFsmBool("Open");
        var light = Play.Get<Light>("livingRoom(Clone)/staticLight");
        // Notches 14 to 17 show the picture (Open true, static light off); every other notch from
        // 1 to 23 shows static.
        for (int notch = 1; notch <= 23; notch++)
        {
            game.Type("scroll 1", "wait 0.1");
            bool picture = notch >= 14 && notch <= 17;
            Assert.Equal(picture, open.Value);
            Assert.Equal(!picture, light.enabled);
        }
        // A 24th scroll leaves the knob at -230 degrees about x. Twenty-three notches of 10
        // degrees is the stop, so notches 14 to 17 are the 140 to 170 of the test name.
        game.Type("scroll 1");
        Assert.True(Play.Find(Knob.Trim('"')).transform.localRotation == Quaternion.Euler(new Vector3(-230, 0, 0)));
        // Scrolling back 23 notches reaches zero, which is off: no light, no picture and no sound.
        // One more scroll stays at 0.
        for (int notch = 0; notch < 23; notch++) game.Type("scroll -1");
        Assert.False(light.enabled);
        Assert.False(open.Value);
        Assert.False(Play.Get<AudioSource>("livingRoom(Clone)").isPlaying);
        game.Type("scroll -1");
        Assert.Equal(0, Play.Find(Knob.Trim('"')).transform.localEulerAngles.x, 1);
    }
}
