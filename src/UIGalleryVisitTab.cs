/*
 * Holds three toggles found under the children Button00 to Button02 for the story, quest and dream
 * tabs, and passes each one its action. SetStrory switches the first toggle on and the others off
 * without running any of those actions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryVisitTab : UIMonoBehaviour
{
	#region Mutable Variable

	private UIToggle		_StoryToggle;
	private UIToggle		_QuestToggle;
	private UIToggle		_DreamToggle;

	#endregion



	#region Unity Function

	private void Awake()
	{
		_StoryToggle = this.AddDeepChildComponent<UIToggle>("Button00");
		_QuestToggle = this.AddDeepChildComponent<UIToggle>("Button01");
		_DreamToggle = this.AddDeepChildComponent<UIToggle>("Button02");
	}

	#endregion



	#region Function

	public void SetupAction(System.Action stroy, System.Action quest, System.Action dream)
	{
		_StoryToggle.SetupAction(stroy);
		_QuestToggle.SetupAction(quest);
		_DreamToggle.SetupAction(dream);
	}


	public void SetStrory()
	{
		_StoryToggle.On();
		_QuestToggle.Off();
		_DreamToggle.Off();
	}

	#endregion
}
