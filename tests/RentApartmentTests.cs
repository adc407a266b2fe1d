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
        Assert.DoesNotContain("SaveData", File.ReadAllText(file));
        var data = SaveUtility.Load<SaveData>();
        Assert.True(data.hasKeys);
        Assert.Equal(4, data.billsDayCount);
        Assert.Equal(2f, data.boxPos.y);

        File.WriteAllText(file, "damaged");
        data = SaveUtility.Load<SaveData>();
        Assert.False(data.hasKeys);
        Assert.Equal(10, data.lastUpdateDay);
    }
}
