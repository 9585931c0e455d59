/*
 * Base UI behaviour whose virtual Activate hook does nothing unless overridden.
 */
using UnityEngine;

public class BaseSystem : UIMonoBehaviour
{
	public virtual void Activate(bool b)
	{
	}
}
