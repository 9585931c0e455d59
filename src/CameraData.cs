/*
 * Serializable camera setup made of an ID, position and rotation vectors and a field of view, with
 * a copy constructor and conversion to and from CameraDataResource, which stores each vector as
 * three separate floats.
 */
using UnityEngine;
using System;

/// <summary>
/// カメラデータの受け渡しだけする
/// </summary>
[Serializable]
public class CameraData
{
	public string ID;
	public Vector3 Position;
	public Vector3 Rotation;
	public float fieldOfView ;

	/// <summary>
	/// The defaults are ID "new data", field of view 60, and zero position and rotation.
	/// </summary>
	public CameraData()
	{
		ID = "new data";
		fieldOfView = 60;
		Position = Vector3.zero;
		Rotation = Vector3.zero;
	}

	public CameraData(CameraData c)
	{
		ID = c.ID;
		fieldOfView = c.fieldOfView;
		Position = c.Position;
		Rotation = c.Rotation;
	}

	public CameraData(CameraDataResource resource)
	{
		this.ID = resource.ID;
		this.Position = new Vector3(resource.PositionX, resource.PositionY, resource.PositionZ);
		this.Rotation = new Vector3(resource.RotationX, resource.RotationY, resource.RotationZ);
		this.fieldOfView = resource.fieldOfView;
	}

	public CameraDataResource ToReource()
	{
		return new CameraDataResource
		{
			ID = ID,
			PositionX = Position.x,
			PositionY = Position.y,
			PositionZ = Position.z,
			RotationX = Rotation.x,
			RotationY = Rotation.y,
			RotationZ = Rotation.z,
			fieldOfView = fieldOfView
		};
	}
}
