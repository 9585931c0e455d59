/*
 * Each test checks that save records survive a restart: it changes a record, passes it back with
 * SetSaveData, and writes it with Save. After EngineLoop.Reset, a fresh SaveDataManager must read
 * the values back from disk.
 */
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

        // Single fails the test unless exactly one file under the storage folder matches this
        // pattern.
        string file = Directory.GetFiles(Path.Combine(SaveDir, "storage"), "System_SystemData*").Single();
        // The field name must not appear in the file's text.
        Assert.DoesNotContain("IsEndUserPolicy", File.ReadAllText(file));

        // The reset comes first so the next manager's value can only come from disk.
        EngineLoop.Reset();
        Assert.True(NewManager().GetSaveData<Save.SystemData>().IsEndUserPolicy);
    }

    [Fact]
    public void ANameHoldingTheRecordsSeparatorsIsReadBackWhole()
    {
        SaveDataManager save = NewManager();
        save.LoadInGameData();
        Save.PlayerTag tag = save.GetSaveData<Save.PlayerTag>();
        // Commas and slashes in these names must not split the stored values.
        tag.LastName = "Smith , Jones";
        tag.FirstName = "Ann / Jo";
        save.SetSaveData(tag);
        save.Save<Save.PlayerTag>();

        EngineLoop.Reset();
        save = NewManager();
        save.LoadInGameData();
        Save.PlayerTag read = save.GetSaveData<Save.PlayerTag>();
        Assert.Equal("Smith , Jones", read.LastName);
        Assert.Equal("Ann / Jo", read.FirstName);
    }
}
