/*
 * Sets up one topic row: it adds a button that passes the topic ID to the given callback, then
 * fills the title text and icon sprite from TopicMan. IDs starting with "bo" are looked up in the
 * income table and all others in the topic table. That choice decides both where the title comes
 * from and which enum-to-sprite mapping applies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMsgLogPanel : UIMonoBehaviour
{
    public void Setup(string topicId, Action<string> action)
    {
        var button = this.AddComponent<UIButton>();
        // The lambda captures topicId, so each row reports its own ID when pressed.
        button.SetupAction(() => action.Invoke(topicId));

        var text = this.GetDeepChildComponent<Text>("Text00");
        text.text = GetTopicTitle(topicId);

        var icon = this.GetDeepChildComponent<Image>("Image");
        var path = GetIconName(topicId);
        icon.sprite = ResourceManager.GetSprite(path);
    }

    string GetIconName(string topicID)
    {
        // Income IDs are recognised only by the "bo" prefix; everything else must exist in the
        // topic table.
        if (topicID.StartsWith("bo"))
        {
            var data = Singleton<TopicMan>.Ins.GetIncomeTableData(topicID);
            return GetIconName(data.IncomeType);
        }
        else
        {
            var data = Singleton<TopicMan>.Ins.GetTopicData(topicID);
            return GetIconName(data.Type);
        }
    }

    string GetIconName(TopicMan.Type icon)
    {
        switch (icon)
        {
            case TopicMan.Type.Key: return "T_Wadai00";
            case TopicMan.Type.Unique: return "T_Wadai02";
            case TopicMan.Type.Generic: return "T_Wadai03";
            case TopicMan.Type.Monitor: return "T_Wadai01";
            case TopicMan.Type.Always: return "T_Wadai04";
            // Unmapped types give an empty sprite name.
            default: return string.Empty;
        }
    }

    string GetIconName(TopicMan.IncomeType icon)
    {
        switch (icon)
        {
            case TopicMan.IncomeType.Scenario: return "T_Wadai00";
            // Both scenario kinds share one icon, the same one Key topics use.
            case TopicMan.IncomeType.ScenarioSP: return "T_Wadai00";
            case TopicMan.IncomeType.Monitor: return "T_Wadai01";
            case TopicMan.IncomeType.Present: return "T_Wadai02";
            case TopicMan.IncomeType.Always: return "T_Wadai04";
            default: return string.Empty;
        }
    }

    string GetTopicTitle(string topicID)
    {
        if (topicID.StartsWith("bo"))
        {
            return Singleton<TopicMan>.Ins.GetIncomeTableData(topicID).Name;
        }
        else
        {
            return Singleton<TopicMan>.Ins.GetTopicData(topicID).Name;
        }
    }
}
