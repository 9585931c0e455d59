/*
 * Holds one pointer's state for mouse and touch input alike: its phase, its current screen
 * position (each write also records the previous one), a finger ID and its creation time.
 * Equality, hashing and both comparison operators look only at Id, so two Touch objects for the
 * same finger compare equal whatever their state or position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Lock
{
    /// <summary>
    /// マウスとタッチを統合的に扱うためのクラス
    /// 実際はEventSystemの各ハンドラが呼ばれたタイミングで
    /// TouchControllerによって値代入される
    /// </summary>
    public class Touch : UnityEngine.Object, IDebugNonStop, IEquatable<Touch>
    {
        /// <summary>
        /// 状態
        /// </summary>
        public enum STATE
        {
            /// <summary>
            /// 不明
            /// </summary>
            UNKNOWN = 0,

            /// <summary>
            /// 押した瞬間
            /// </summary>
            BEGIN,
            
            /// <summary>
            /// 押しっぱなし
            /// </summary>
            STAY,

            /// <summary>
            /// 移動中
            /// </summary>
            MOVE,

            /// <summary>
            /// 離した瞬間
            /// </summary>
            END,

            /// <summary>
            /// 指定条件により、タッチを無効にした状態
            /// </summary>
            CANCEL,
        }

        /// <summary>
        /// 現在の状態
        /// </summary>
        public STATE State;

        /// <summary>
        /// Backing field for Position; the setter copies it into PreviousPosition before
        /// overwriting it.
        /// </summary>
        private Vector2 _position;

        /// <summary>
        /// 現在のスクリーン座標
        /// </summary>
        public Vector2 Position
        {
            get { return _position; }
            set
            {
                // Every write shifts the history by one. For example, writing (5,3) then (7,3)
                // leaves Position (7,3) and PreviousPosition (5,3). Writing the same value twice
                // makes both equal.
                PreviousPosition = _position;
                _position = value;
            }
        }

        /// <summary>
        /// 前回のスクリーン座標
        /// （Positionに値が書き込まれた時点でこの値は前回の値を入る）
        /// </summary>
        public Vector2 PreviousPosition { get; private set; }

        /// <summary>
        /// 指のID
        /// </summary>
        public int Id;

        /// <summary>
        /// ニュートラル状態を表すID
        /// </summary>
        public const int INVALID_ID = -1;

        /// <summary>
        /// 初期化された時間
        /// </summary>
        public float TimeStamp;

        /// <summary>
        /// A new touch starts in BEGIN, not UNKNOWN, and has the neutral ID. Position goes through
        /// the setter, so PreviousPosition also becomes zero. TimeStamp takes Time.time, the
        /// seconds since the game started.
        /// </summary>
        public Touch()
        {
            State = STATE.BEGIN;
            Position = Vector2.zero;
            Id = INVALID_ID;
            TimeStamp = Time.time;
        }

		/// <summary>
		/// Only Id is compared, so two freshly built touches that both still hold INVALID_ID are
		/// equal.
		/// </summary>
		public override bool Equals (object o)
		{
			if(o == null) return false;
			Touch t = o as Touch;
			// When the cast with as fails, t is null. This comparison then goes through the
			// class's own == operator and returns false.
			if(t == default(Touch)) return false;
			return Id.Equals(t.Id);
		}
		
		/// <summary>
		/// The hash is the Id itself, which keeps it consistent with the Id-only equality.
		/// </summary>
		public override int GetHashCode ()
		{
			return Id;
		}

        public override string ToString()
        {
            return string.Format("ID:{0}STATE:{1}POS:{2}TimeStamp:{3}", Id, State, Position, TimeStamp);
        }

        #region IEquatable実装

        public bool Equals(Touch other)
        {
            // The cast to Touch makes the compiler pick this class's == operator rather than
            // UnityEngine.Object's.
            if (other == (Touch)null) return false;
            return Id.Equals(other.Id);
        }

        /// <summary>
        /// Identity is checked first, so a null compared with a null is true. A null on only one
        /// side is false. Otherwise the result is an Id comparison.
        /// </summary>
        public static bool operator ==(Touch lhs, Touch rhs)
        {
            if (Touch.ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            if (Touch.ReferenceEquals(lhs, null))
            {
                return false;
            }

            if (Touch.ReferenceEquals(rhs, null))
            {
                return false;
            }

            return lhs.Id.Equals(rhs.Id);
        }

        /// <summary>
        /// Mirrors ==. The last step calls Equals(Touch), which also compares only Id.
        /// </summary>
        public static bool operator !=(Touch lhs, Touch rhs)
        {
            if (Touch.ReferenceEquals(lhs, rhs))
            {
                return false;
            }

            if (Touch.ReferenceEquals(lhs, null))
            {
                return true;
            }

            if (Touch.ReferenceEquals(rhs, null))
            {
                return true;
            }

            return !lhs.Equals(rhs);
        }

        #endregion
    }
}
