using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    static SaveDataManager NewManager()
    {
        return new GameObject("Save").AddComponent<SaveDataManager>();
    }

    [Fact]
    public void SystemRecordIsWrittenEncryptedAndReadBackOnTheNextStart()
    {
        SaveDataManager save = NewManager();
        Save.SystemData data = save.GetSaveData<Save.SystemData>();
        data.IsEndUserPolicy = true;
        save.SetSaveData(data);
        save.Save<Save.SystemData>();

        // Single fails unless exactly one file holds the record.
        string file = Directory.GetFiles(Path.Combine(SaveDir, "storage"), "System_SystemData*").Single();
        // The field name being absent from the file shows it is not stored as readable text.
        Assert.DoesNotContain("IsEndUserPolicy", File.ReadAllText(file));

        // After the reset, a new manager has to read the value back from the stored file.
        EngineLoop.Reset();
        Assert.True(NewManager().GetSaveData<Save.SystemData>().IsEndUserPolicy);
    }
}
