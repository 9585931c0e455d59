/*
 * Shows a still picture or an item picture as a single overlay. OpenStill and OpenItem fill the
 * image, activate the object, set _IsDispStill and hide the corner button, and the back button's
 * close action undoes those steps. Each frame Update drives three state machines: the main one
 * zooms the still in and out on taps, CloseButton fades the back button in and out, and StillGet
 * plays the optional banner. Escape runs the same action as the back button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StillController : Singleton<StillController>
{

	private StillMan.StillTableData	_DispData;
	private bool					_IsDispStill	= false;
	private Image					_StillImage;
	private Image					_ItemImage;
	private Image					_BgImage;
	private UIButton				_BackButton;
	private StillGet				_StillGetAnim;
	private const float				_ZoomTime	= 0.1f;
	private float					_SizeFitScale;
	[SerializeField]
	private AnimationCurve			_AnimCurve;
	private CloseButton				_CloseButton;

	public bool IsDispStill{ get { return _IsDispStill; } }

	/// <summary>
	/// シーン開始時処理
	/// </summary>
	private void Awake ()
	{
		DestroyIfHaveInstance();

		// Each lookup passes a child object name, so these names must match the children in the
		// scene.
		_StillImage		= this.GetDeepChildComponent<Image>( "StillPanel" );
		_ItemImage		= this.GetDeepChildComponent<Image>( "Item" );
		_BgImage		= this.GetDeepChildComponent<Image>( "Image" );
		_BackButton		= this.GetDeepChildComponent<UIButton>( "MessageHome" );

		// Both helpers are built before the object is deactivated, and each starts its own state
		// machine in its constructor.
		Animator		anim	= this.GetDeepChildComponent<Animator>( "StillGet" );
		_StillGetAnim			= new StillGet( anim );

		CanvasGroup		cg	= this.GetDeepChildComponent<CanvasGroup>( "MessageHome" );
		_CloseButton		= new CloseButton( cg );
		
		// Deactivating in Awake postpones Start until the first open call activates the object, so
		// _SizeFitScale is first computed then.
		gameObject.SetActive( false );

		SetupButton();
		SetupState();
	}

	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		// Zoom target scale: the screen aspect ratio times 4/3. For 1920x1080, 1.778 × 1.333 ≈
		// 2.37; for a 4:3 screen, 1.333 × 1.333 ≈ 1.78.
		_SizeFitScale	= (float)Screen.width / (float)Screen.height * ( 4.0f / 3.0f );
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// Update runs only while the overlay is active, so all three machines pause while it is
		// closed.
		_StillGetAnim.UpdateState();
		_StateMachine.UpdateState();
		_CloseButton.UpdateState();

		// Escape closes through the back button's action, so it follows the same guard and cleanup
		// as a tap.
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			_BackButton.Action();
		}
	}

	/// <summary>
	/// 立ち絵表示
	/// </summary>
	/// <param name="data"></param>
	public void OpenStill( StillMan.StillTableData data, bool isDispGet = false )
	{
		// While an overlay is shown, further open calls are ignored until the close action or
		// SetFalseDispStillFlag clears the flag.
		if( IsDispStill )
		{
			return;
		}
		_ItemImage.enabled	= false;
		_StillImage.enabled	= true;

		Color	bgColor	= _BgImage.color;
		// A still gets a fully opaque background; OpenItem uses 240/255 instead.
		bgColor.a		= 1.0f;
		_BgImage.color	= bgColor;

		Sprite sprite = ResourceManager.GetSprite( data.Path );
		_StillImage.sprite	= sprite;

		gameObject.SetActive( true );
		_IsDispStill		= true;
		CornerButton.Ins.setVisible( false );

		// With isDispGet the banner plays; otherwise it is hidden so a banner from an earlier
		// opening is not left on screen.
		if( isDispGet )
		{
			_StillGetAnim.Open();
		}
		else
		{
			_StillGetAnim.Close();
		}

		// Wait's begin action resets the still's scale to 1, so each opening starts unzoomed.
		_StateMachine.SetState( State.Wait, true, true );
	}

	/// <summary>
	/// パスを指定して立ち絵表示
	/// </summary>
	/// <param name="stillPath"></param>
	public void OpenStill(String stillPath)
	{
		if (IsDispStill)
		{
			return;
		}
		_ItemImage.enabled = false;
		_StillImage.enabled = true;

		Color bgColor = _BgImage.color;
		bgColor.a = 1.0f;
		_BgImage.color = bgColor;

		Sprite sprite = ResourceManager.GetSprite(stillPath);
		_StillImage.sprite = sprite;

		gameObject.SetActive(true);
		_IsDispStill = true;
		CornerButton.Ins.setVisible(false);

		_StateMachine.SetState(State.Wait, true, true);
	}
	
	/// <summary>
	/// 小物表示
	/// </summary>
	/// <param name="stillPath"></param>
	public void OpenItem( string stillPath )
	{
		if( IsDispStill )
		{
			return;
		}
		// The zoom states scale only _StillImage, so tapping while an item is shown changes
		// nothing visible.
		_ItemImage.enabled	= true;
		_StillImage.enabled	= false;

		Color	bgColor	= _BgImage.color;
		// 240/255 ≈ 0.94, a background that is not fully opaque.
		bgColor.a		= ( 240.0f / 255.0f );
		_BgImage.color	= bgColor;

		Sprite sprite = ResourceManager.GetSprite( stillPath );
		_ItemImage.sprite	= sprite;

		gameObject.SetActive( true );
		_IsDispStill		= true;
		CornerButton.Ins.setVisible( false );

		_StateMachine.SetState( State.Wait, true, true );
	}

	/// <summary>
	/// Clears only the flag; the object stays active and the corner button stays hidden.
	/// </summary>
	public void SetFalseDispStillFlag()
	{
		_IsDispStill	= false;
	}


	/// <summary>
	/// ステートマシンのセットアップ
	/// </summary>
	private void SetupState()
	{
		// Every state is registered before the first SetState, which needs Wait to exist.
		_StateMachine.SetStateMachineName<StillController>( this );

		SetupStateInit();
		SetupStateWait();
		SetupStateWaitToZoom();
		SetupStateZoom();
		SetupStateZoomToWait();

		_StateMachine.SetState( State.Wait, true, true );
	}
	/// <summary>
	/// Taps cycle Wait → WaitToZoom → Zoom → ZoomToWait → Wait; Init is registered but nothing here
	/// switches to it.
	/// </summary>
	enum State
	{
		Init,
		Wait,
		WaitToZoom,
		Zoom,
		ZoomToWait,
	}
	[System.Serializable]
	private class StateMachine : StateMachine<State>{}
	StateMachine	_StateMachine	= new StateMachine();


	private void SetupStateInit()
	{
		State		state	= State.Init;
		Action		begin	= ()=>
		{
		};
		Action		step	= ()=>
		{
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}
	private void SetupStateWait()
	{
		State		state	= State.Wait;
		Action		begin	= ()=>
		{
			_StillImage.transform.localScale	= Vector3.one;
		};
		Action		step	= ()=>
		{
			// A tap anywhere starts the zoom, since this reads raw mouse input rather than a UI
			// event.
			if( Input.GetMouseButtonDown( 0 ) )
			{
				_StateMachine.SetState( State.WaitToZoom, true, true );
			}
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}
	private void SetupStateWaitToZoom()
	{
		State		state	= State.WaitToZoom;
		// One timer per state, captured by the lambdas; begin resets it so each entry runs the
		// full _ZoomTime of 0.1 s.
		GameTimer	timer	= new GameTimer( _ZoomTime );
		Action		begin	= ()=>
		{
			timer.ResetTime();
			_StillImage.transform.localScale	= Vector3.one;
		};
		Action		step	= ()=>
		{
			timer.Update( 1.0f );
			// Blends from scale 1 to _SizeFitScale along the curve: with _SizeFitScale 2.37 and a
			// curve value of 0.5, scale = 1 + 1.37 × 0.5 ≈ 1.69.
			float	scale	= 1.0f + ( ( _SizeFitScale - 1.0f ) * _AnimCurve.Evaluate( timer.TimeRate ) );
			_StillImage.transform.localScale	= Vector3.one * scale;

			if( timer.IsTimeUp() )
			{
				_StateMachine.SetState( State.Zoom, true, true );
			}
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}
	private void SetupStateZoom()
	{
		State		state	= State.Zoom;
		Action		begin	= ()=>
		{
			// Sets the exact end scale, whatever the curve's final value was.
			_StillImage.transform.localScale	= Vector3.one * _SizeFitScale;
		};
		Action		step	= ()=>
		{
			if( Input.GetMouseButtonDown( 0 ) )
			{
				_StateMachine.SetState( State.ZoomToWait, true, true );
			}
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}
	private void SetupStateZoomToWait()
	{
		State		state	= State.ZoomToWait;
		GameTimer	timer	= new GameTimer( _ZoomTime );
		Action		begin	= ()=>
		{
			timer.ResetTime();
			_StillImage.transform.localScale	= Vector3.one * _SizeFitScale;

		};
		Action		step	= ()=>
		{
			timer.Update( 1.0f );
			// Feeding 1 − TimeRate plays the zoom-in curve backwards, so the shrink mirrors the
			// growth.
			float	scale	= 1.0f + ( ( _SizeFitScale - 1.0f ) * _AnimCurve.Evaluate( 1.0f - timer.TimeRate ) );
			_StillImage.transform.localScale	= Vector3.one * scale;

			if( timer.IsTimeUp() )
			{
				// Wait's begin then sets scale 1 exactly.
				_StateMachine.SetState( State.Wait, true, true );
			}
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}


	/// <summary>
	/// ボタン初期化
	/// </summary>
	void SetupButton()
	{
		Action	closeAction = ()=>
		{
			// Guards against running twice, for example Escape followed by a tap.
			if( ! IsDispStill )
			{
				return;
			}

			// Raycasting on DialogSystem is switched back on before the overlay is hidden.
			DialogSystem.Ins.SetActiveRaycaster( true );
			SoundMan.RequestSE( SoundDefine.SEList.UI_TOPICLIST );
			// Clears any override so the next opening shows the sprite assigned to the image.
			_StillImage.overrideSprite	= null;
			gameObject.SetActive( false );
			_IsDispStill	= false;
			CornerButton.Ins.setVisible( true );
		};
		_BackButton.SetupAction( closeAction );
		return;
	}


	/// <summary>
	/// Fades the back button's CanvasGroup in over 0.25 s, holds it for 2.5 s, then fades it out
	/// over 1 s with clicks disabled; a tap during the hold or the fade-out restarts the fade-in
	/// from alpha 0.
	/// </summary>
	private class CloseButton
	{
		private CanvasGroup _CanvasGroupe;

		public CloseButton( CanvasGroup cg )
		{
			_CanvasGroupe	= cg;
			SetupState();
			// Started in the constructor, so the first fade-in plays the first time the overlay's
			// Update runs.
			_StateMachine.SetState( State.Open, true, true );
		}

		public void UpdateState()
		{
			_StateMachine.UpdateState();
		}


		private void SetupState()
		{
			SetupStateInit();
			SetupStateOpen();
			SetupStateWait();
			SetupStateClose();
		}

		private enum State
		{
			Init,
			Open,
			Wait,
			Close
		}

		private class StateMachine : StateMachine<State>{ }
		StateMachine _StateMachine = new StateMachine();

		private void SetupStateInit()
		{
			State state	= State.Init;
			// Init has no actions; it is registered but never entered here.
			_StateMachine.Add( state, (Action<State>)null, (Action)null, (Action<State>)null );
		}

		private void SetupStateOpen()
		{
			State		state	= State.Open;
			GameTimer	timer	= new GameTimer( 0.25f );
			Action		begin	= () => 
			{
				_CanvasGroupe.interactable	= true;
				_CanvasGroupe.alpha			= 0.0f;
				timer.ResetTime();
			};
			Action		step	= () => 
			{
				timer.Update( 1.0f );
				// Alpha follows the timer ratio, from 0 to 1 over 0.25 s.
				_CanvasGroupe.alpha	= timer.TimeRate;
				if( timer.IsTimeUp() )
				{
					_StateMachine.SetState( State.Wait, true, true ); return;
				}
			};
			Action		end		= () => { };
			
			_StateMachine.Add( state, begin, step, end );
		}

		private void SetupStateWait()
		{
			State		state	= State.Wait;
			GameTimer	timer	= new GameTimer( 2.5f );
			Action		begin	= ()=>
			{
				_CanvasGroupe.interactable	= true;
				_CanvasGroupe.alpha			= 1.0f;
				timer.ResetTime();
			};
			Action		step	= () =>
			{
				// The tap is checked before the timer, so a tap restarts the fade-in instead of
				// letting the button fade out.
				if( Input.GetMouseButtonDown( 0 ) )
				{
					_StateMachine.SetState( State.Open, true, true ); return;
				}
				if( timer.Update( 1.0f ) )
				{
					_StateMachine.SetState( State.Close, true, true ); return;
				}
			};
			Action		end		= () => { };
			
			_StateMachine.Add( state, begin, step, end );
		}


		private void SetupStateClose()
		{
			State		state	= State.Close;
			GameTimer	timer	= new GameTimer( 1.0f );
			Action		begin	= () => 
			{
				// Clicks are disabled as soon as fading out begins; a tap brings the button back.
				_CanvasGroupe.interactable	= false;
				_CanvasGroupe.alpha			= 1.0f;
				timer.ResetTime();
			};
			Action		step	= ()=>
			{
				timer.Update( 1.0f );
				// Nothing leaves Close once the timer ends; only a tap switches the state.
				_CanvasGroupe.alpha	= 1.0f - timer.TimeRate;
				if( Input.GetMouseButtonDown( 0 ) )
				{
					_StateMachine.SetState( State.Open, true, true ); return;
				}
			};
			Action		end		= () => { };

			_StateMachine.Add( state, begin, step, end );
		}
	}


	/// <summary>
	/// Drives the banner Animator: Open activates it and plays "StillGetIn", Wait holds for 3 s,
	/// and Close plays "StillGetOut" and then deactivates the banner object.
	/// </summary>
	private class StillGet
	{
		private Animator _Anim;

		public StillGet( Animator anim )
		{
			_Anim	= anim;
			SetupState();
			// Close only hides the banner, so it starts invisible and its state machine stays in
			// its default state until Open.
			Close();
		}

		public void UpdateState()
		{
			_StateMachine.UpdateState();
		}

		public void Open()
		{
			_Anim.gameObject.SetActive( true );
			_StateMachine.SetState( State.Open, true, true );
		}

		public void Close()
		{
			// Deactivates the banner immediately and leaves the state unchanged, so the out
			// animation is skipped.
			_Anim.gameObject.SetActive( false );
		}

		private void SetupState()
		{
			SetupStateInit();
			SetupStateOpen();
			SetupStateWait();
			SetupStateClose();
		}
		private enum State
		{
			Init,
			Open,
			Wait,
			Close
		}
		private class StateMachine : StateMachine<State> { }
		StateMachine _StateMachine = new StateMachine();

		private void SetupStateInit()
		{
			State		state	= State.Init;
			_StateMachine.Add( state, (Action<State>)null, (Action)null, (Action<State>)null );
		}

		private void SetupStateOpen()
		{
			State		state	= State.Open;
			Action		begin	= ()=>
			{
				_Anim.Play( "StillGetIn" );
			};
			Action		step	= ()=>
			{
				if( _Anim.IsEndAnimation( "StillGetIn" ) )
				{
					// Wait begins only after the in animation has finished.
					_StateMachine.SetState( State.Wait, true, true );
				}
			};
			Action		end		= ()=>
			{
			};

			_StateMachine.Add( state, begin, step, end );
		}

		private void SetupStateWait()
		{
			State		state		= State.Wait;
			GameTimer	timer		= new GameTimer( 3.0f );
			GameTimer	tapTimer	= new GameTimer( 0.5f );
			Action		begin	= ()=>
			{
				timer.ResetTime();
			};
			Action		step	= ()=>
			{
				tapTimer.Update( 1.0f );
				if( timer.Update( 1.0f ) )
				{
					_StateMachine.SetState( State.Close, true, true );
				}
			};
			Action		end		= ()=>
			{
			};
			
			_StateMachine.Add( state, begin, step, end );
		}


		private void SetupStateClose()
		{
			State		state	= State.Close;
			Action		begin	= ()=>
			{
				_Anim.Play( "StillGetOut" );
			};
			Action		step	= ()=>
			{
				if( _Anim.IsEndAnimation( "StillGetOut" ) )
				{
					// Deactivated only after the out animation ends, so it is not cut off.
					_Anim.gameObject.SetActive( false );
				}
			};
			Action		end		= ()=>
			{
			};

			_StateMachine.Add( state, begin, step, end );
		}
	}
}
