/*
 * Implementers receive a call after item setup and one per item update.
 */
using UnityEngine;

public interface IScroll
{
    void OnPostSetupItems();

    void OnUpdateItem(int itemCount, GameObject obj);
}
