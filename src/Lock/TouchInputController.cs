/*
 * Tracks the left mouse button as a touch with Id 0 across per-frame state lists. The
 * MonoBehaviour owns one implementation instance and forwards its Update to it each frame. A press
 * adds the touch to _begins. On the next frame it moves to _stays with state STAY. On release it
 * moves to _ends, or to _cancels if the right button is held.
 */
using Lock;
using System.Collections.Generic;
using UnityEngine;

public class TouchInputController : MonoBehaviour
{
    private TouchInputControllerImpl _impl = new TouchInputControllerImpl();
    private void Start()
    {
    }
    private void Update()
    {
        _impl.Update();
    }
}


namespace Lock
{
    /// <summary>
    /// Each list holds the touches in one state; a touch sits in at most one of _begins, _stays and
    /// _moves.
    /// </summary>
    internal class TouchInputControllerImpl
    {
        #region List
        private List<Touch> _begins = new List<Touch>();
        private List<Touch> _stays = new List<Touch>();
        private List<Touch> _moves = new List<Touch>();
        private List<Touch> _ends = new List<Touch>();
        private List<Touch> _cancels = new List<Touch>();
        #endregion


        public TouchInputControllerImpl()
        { }
        /// <summary>
        /// For example, a press in frame 1 puts t in _begins, frame 2 moves it to _stays, and a
        /// release in frame 5 puts it in _ends, which frame 6 clears.
        /// </summary>
        public void Update()
        {
            // BEGIN
            foreach (var touch in this._begins)
            {
                touch.State = Touch.STATE.STAY;
                this._stays.Add(touch);
            }
            // Clearing here means _begins, _ends and _cancels only ever hold touches from the
            // current frame.
            if (this._begins.Count > 0) this._begins.Clear();
            if (this._ends.Count > 0) this._ends.Clear();
            if (this._cancels.Count > 0) this._cancels.Clear();
            {
                #region MOUSE
                bool down = Input.GetMouseButtonDown(0);
                bool up = Input.GetMouseButtonUp(0);
                // If down and up both fire in one frame, only the press is handled, because of the
                // else-if.
                if (down)
                {
                    var touch = new Touch();
                    touch.Position = Input.mousePosition;
                    touch.Id = 0;
                    this._begins.Add(touch);
                }
                else if (up)
                {
                    // pick
                    var pick = this._begins.Find(x => x.Id == 0);
                    if (pick == null) pick = this._stays.Find(x => x.Id == 0);
                    if (pick == null) pick = this._moves.Find(x => x.Id == 0);
                    // A release with no tracked touch of Id 0 returns before anything is added.
                    if (pick == null) return;
                    this._begins.Remove(pick);
                    this._stays.Remove(pick);
                    this._moves.Remove(pick);
                    // cancel, end
                    if (Input.GetMouseButton(1))
                    {
                        // 右クリックの場合
                        pick.State = Touch.STATE.CANCEL;
                        this._cancels.Add(pick);
                    }
                    else
                    {
                        pick.State = Touch.STATE.END;
                        this._ends.Add(pick);
                    }
                }
                #endregion
            }
        }
    }
}
