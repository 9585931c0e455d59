using UnityEngine;

namespace Save
{
	/// <summary>
	/// Has no fields of its own. Only the members of SaveDataBase are saved.
	/// </summary>
	[System.Serializable]
	public class SystemAllowance : SaveUtil.SaveDataBase
	{
		public SystemAllowance()
		{}
	}//class SystemAllowance
} //namespace Save
