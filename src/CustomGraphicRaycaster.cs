/*
 * Subclasses GraphicRaycaster without adding or changing any behaviour.
 */
using UnityEngine.UI;

public class CustomGraphicRaycaster : GraphicRaycaster
{
}
