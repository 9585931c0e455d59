/*
 * Each LateUpdate, after animation, copies a base joint's world Euler X (and Z in xz mode) onto
 * this transform, keeping its own other angles; it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SubJoint : MonoBehaviour
{

	public enum Axis
	{
		x,
		xz,
	}

	

	[HeaderAttribute("対象となるジョイント")]
	public Transform BaseJoint;

	private Transform _trans ;
	private Transform trans { get{ return _trans ?? ( _trans = this.GetComponent<Transform>() ); }}

	public Axis type;

	void Start()
	{
	}

	void LateUpdate()
	{ 
		if ( BaseJoint == null )
		{
			return;
		}

		var oEular = trans.eulerAngles ;

		switch ( type )
		{
			case Axis.x:
				oEular.x = BaseJoint.eulerAngles.x;
				break;
				
			case Axis.xz:
				oEular.x = BaseJoint.eulerAngles.x;
				oEular.z = BaseJoint.eulerAngles.z;
				break;

			default:
				break;
		}

		trans.eulerAngles = oEular;
	}

}
