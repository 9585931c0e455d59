/*
 * Sets an NPC icon sprite from characters taken out of the GameObject's own name. When the
 * character at index 11 is not '0', it also sets a child decal sprite built from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINpcIcon : UIMonoBehaviour
{
    void Awake()
    {
        Image im = GetComponent<Image>();
        if (im == null) { Debug.LogError("コンポーネントがございません"); ; }
        if (im.sprite != null) { Debug.LogError("すでにスプライトが刺さっております"); ; }

        string name = this.name;
        // 「NPCIcon00_到達済みか」という名前のGOで決め打ち
        char num1 = name[8];
        char num2 = name[9];
        UINpcResourceManager.SetSprite(ref im, "npc_" + num1 + num2);

        // A '0' here means no decal, so the child is not looked up.
        if (name[11] == '0') return; // 表情差分：文字列の11番目が'0'以外の時差分がいる
        char num3 = name[11];

        Image decal = this.GetDeepChildComponent<Image>("decal");
        UINpcResourceManager.SetSprite(ref decal, "npc_" + num1 + num2 + "_" + num3);

    }
}
