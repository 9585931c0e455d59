/*
 * Empty behaviour that only gives its object the ISceneDisableCansel interface.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class SceneOFFCansel : MonoBehaviour, ISceneDisableCansel
{
}
