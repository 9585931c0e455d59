/*
 * Turns mouse buttons into tap, hold, swipe and release gestures and broadcasts them through
 * static delegates. Each frame the active update polls one InputData per button, but only button
 * 0's result drives the manager's Type and the events. The per-frame work runs through the
 * swappable _Update delegate. ReqState Disable parks it in a wait mode, and Enable resumes it only
 * once button 0 is up. StartDirectApproach adds a 0.8 second delay before that same release wait.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
	public enum State
	{
		None,
		Enable,
		Disable
	}

	public enum InputType
	{
		None,
		SingleTap,
		Hold,
		Swipe,
		Up
	}

	/// <summary>
	/// Per-button gesture state. Type keeps the last gesture until the next press sets it back to
	/// None.
	/// </summary>
	internal class InputData
	{
		public InputType Type;

		public int Index;

		public Vector2 StartPos = default(Vector2);

		public Vector2 EndPos = default(Vector2);

		public bool Down;

		public float HoldTimer;

		/// <summary>
		/// A release before any gesture and under 0.65 s is a SingleTap, and a release after a
		/// gesture is Up. Holding for 0.65 s is Hold. Dragging 30 pixels from the press point (900
		/// squared) is a Swipe; for example, a drag of (20,25) has sqrMagnitude 1025, so it counts.
		/// </summary>
		public void Update()
		{
			bool mouseButtonDown = Input.GetMouseButtonDown(Index);
			bool mouseButton = Input.GetMouseButton(Index);
			bool mouseButtonUp = Input.GetMouseButtonUp(Index);
			InputType inputType = InputType.None;
			Down = mouseButtonDown || mouseButton;
			if (mouseButtonUp)
			{
				switch (Type)
				{
					case InputType.None:
						if (HoldTimer < 0.65f)
						{
							inputType = InputType.SingleTap;
						}
						break;
					default:
						inputType = InputType.Up;
						break;
				}

				HoldTimer = 0f;
			}
			else if (Down)
			{
				HoldTimer += Time.deltaTime;
				if (HoldTimer >= 0.65f)
				{
					inputType = InputType.Hold;
				}
				else
				{
					// A new press clears the previous gesture and records the point that swipe
					// distance is measured from.
					if (mouseButtonDown)
					{
						Type = InputType.None;
						StartPos = Input.mousePosition;
						HoldTimer = 0f;
					}
					else if (mouseButton)
					{
						Vector2 vector = (Vector2)Input.mousePosition;
						vector -= StartPos;
						if (vector.sqrMagnitude >= 900f)
						{
							inputType = InputType.Swipe;
						}
					}
				}
			}

			if (inputType != InputType.None)
			{
				Type = inputType;
				EndPos = Input.mousePosition;
			}
		}

		public void Reset()
		{
			Type = InputType.None;
			Down = false;
			HoldTimer = 0f;
			StartPos = (EndPos = Input.mousePosition);
		}
	}

	public delegate void _EventDelegate(Vector2 pos);

	public delegate void _EventDelegate2(Vector2 start, Vector2 end);

	public const float HoldSec = 0.65f;

	public const float SwipeDist = 30f;

	public const int MaxInput = 3;

	public const float DAWaitSec = 0.8f;

	[HideInInspector]
	public static _EventDelegate EventSingleTap = null;

	[HideInInspector]
	public static _EventDelegate EventHold;

	[HideInInspector]
	public static _EventDelegate2 EventSwipe;

	[HideInInspector]
	public static _EventDelegate EventUp;

	public InputType Type;

	public static State ReqState;


	private InputData[] _Data;

	public Vector2 MousePos = default(Vector2);

	private float DAWaitTimer;

	private System.Action _EventStartDA = delegate
	{
	};

	private System.Action _Update = delegate
	{
	};


	public void Awake()
	{
		// Any later instance destroys its own GameObject, so only one manager polls input.
		if (this != Singleton<InputManager>.Ins)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		_Data = new InputData[3];
		int i = 0;
		while (i < _Data.Length)
		{
			_Data[i] = new InputData();
			_Data[i].Index = i;
			i++;
		}
	}

	private void Start()
	{
		_Update = UpdateActive;
	}

	private void Update()
	{
		_Update();
	}

	private void UpdateActive()
	{
		if (ReqState == State.Disable)
		{
			_Update = UpdateWait;
			return;
		}
		if (_Data == null)
		{
			return;
		}

		// Button 0's gesture before this frame's poll, so events fire only when it changes.
		InputType type = _Data[0].Type;
		int i = 0;
		InputData[] data = _Data;
		while (i < data.Length)
		{
			data[i].Update();
			i++;
		}

		// While idle, the first new gesture on button 0 is latched into Type and fired. While
		// latched, only an Up ending a Hold or Swipe fires, so a Hold is reported once rather than
		// every frame. Type returns to None once every button is up.
		if (Type == InputType.None)
		{
			if (type != _Data[0].Type && _Data[0].Type != InputType.None)
			{
				Type = _Data[0].Type;
				CallEvent(_Data[0]);
			}
		}
		else
		{
			if (_Data[0].Type == InputType.Up && (Type == InputType.Hold || Type == InputType.Swipe))
			{
				Type = _Data[0].Type;
				CallEvent(_Data[0]);
			}
			else
			{
				bool isAnyDown = false;
				data = _Data;
				foreach (InputData inputData in data)
				{
					if (inputData.Down)
					{
						isAnyDown = true;
					}
				}

				if (!isAnyDown)
				{
					Type = InputType.None;
				}
			}
		}
		MousePos = Input.mousePosition;
	}

	private void UpdateWait()
	{
		if (ReqState == State.Enable)
		{
			// A press still down when input is re-enabled must be released first, so it is not
			// read as a new gesture.
			bool mouseButtonDown = Input.GetMouseButtonDown(0);
			bool mouseButton = Input.GetMouseButton(0);
			if (mouseButtonDown || mouseButton)
			{
				_Update = UpdateWaitUp;
				return;
			}

			Reset();
			_Update = UpdateActive;
		}
	}

	private void UpdateWaitUp()
	{
		bool mouseButtonDown = Input.GetMouseButtonDown(0);
		bool mouseButton = Input.GetMouseButton(0);
		if (!mouseButtonDown && !mouseButton)
		{
			Reset();
			_Update = UpdateActive;
		}
	}

	/// <summary>
	/// Replaces UpdateActive and ignores ReqState and input until 0.8 s pass. It then fires the
	/// start callback and waits for button 0 to be released.
	/// </summary>
	private void UpdateWaitingForStartDirectApproach()
	{
		DAWaitTimer += Time.deltaTime;
		if (DAWaitTimer >= 0.8f)
		{
			DAWaitTimer = 0f;
			_Update = UpdateWaitUp;
			if (_EventStartDA != null)
			{
				_EventStartDA();
			}
		}
	}

	public static void Clear()
	{
		EventHold = null;
		EventSingleTap = null;
		EventSwipe = null;
		EventUp = null;
	}

	public static void StartDirectApproach(System.Action startEvent = null)
	{
		Singleton<InputManager>._Instance.DAWaitTimer = 0f;
		Singleton<InputManager>._Instance._Update = Singleton<InputManager>._Instance.UpdateWaitingForStartDirectApproach;
		if (startEvent == null)
		{
			Singleton<InputManager>._Instance._EventStartDA = delegate
			{
			};
		}
		else
		{
			Singleton<InputManager>._Instance._EventStartDA = startEvent;
		}
	}

	/// <summary>
	/// Clears every button's state and sets its start and end positions to the current mouse
	/// position.
	/// </summary>
	private void Reset()
	{
		InputData[] data = _Data;
		foreach (InputData inputData in data)
		{
			inputData.Reset();
		}
	}

	/// <summary>
	/// Dispatches on the manager's Type, which callers set just before. Swipe gets both start and
	/// end points; the others get only the end point.
	/// </summary>
	private static void CallEvent(InputData data)
	{
		switch (Singleton<InputManager>._Instance.Type)
		{
			case InputType.SingleTap:
				if (EventSingleTap != null)
				{
					EventSingleTap(data.EndPos);
				}
				break;
			case InputType.Hold:
				if (EventHold != null)
				{
					EventHold(data.EndPos);
				}
				break;
			case InputType.Swipe:
				if (EventSwipe != null)
				{
					Debug.Log("Swipe");
					EventSwipe(data.StartPos, data.EndPos);
				}
				break;
			case InputType.Up:
				if (EventUp != null)
				{
					EventUp(data.EndPos);
				}
				break;
		}
	}
}
