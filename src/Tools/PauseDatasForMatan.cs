/*
 * Records a Matan's state flags, timers, position and speed fields, plus its Rigidbody2D velocity
 * split into veloX and veloY. All are value copies taken once in the constructor. Nothing updates
 * the snapshot afterwards, so it reflects the moment it was built.
 */
using UnityEngine;


namespace Tools
{
	public class PauseDatasForMatan
	{
        /// <summary>
        /// The true default never survives construction, because the constructor overwrites it from
        /// the component.
        /// </summary>
        public bool isMissStart { get; private set; } = true;

		public bool isFlyng { get; private set; }
		public bool isJumping{ get; private set; }
		public bool isFreeFallingAfterJumping{ get; private set; }
		public bool isBraking{ get; private set; }
		public bool isFreeFallFlyng{ get; private set; }
		public bool isPunching{ get; private set; }
		public bool isTripingOverGround { get; private set; }
		public bool isMovingX { get; private set; }
		public bool isMissing { get; private set; }

		public float vX { get; private set; }
		public float vY { get; private set; }
		public float jump_time { get; private set; }
		public float free_fall_flyng_time { get; private set; }
		public float pY { get; private set; }
		public float pX { get; private set; }
		public float brake_v0 { get; private set; }

		public float veloX { get; private set; }
		public float veloY { get; private set; }

		/// <summary>
		/// Every field is read through a fresh GetComponent lookup on the same object. A missing
		/// Matan component makes the first read throw.
		/// </summary>
		public PauseDatasForMatan( GameObject matan)
		{
			this.isFlyng = matan.GetComponent< Matan >().isFlyng;
			this.isJumping = matan.GetComponent< Matan >().isJumping;
			this.isFreeFallingAfterJumping = matan.GetComponent< Matan >().isFreeFallingAfterJumping;
			this.isBraking = matan.GetComponent< Matan >().isBraking;
			this.isFreeFallFlyng = matan.GetComponent< Matan >().isFreeFallFlyng;
			this.isPunching = matan.GetComponent< Matan >().isPunching;
			this.isTripingOverGround = matan.GetComponent< Matan >().isTripingOverGround;
			this.isMovingX = matan.GetComponent< Matan >().isMovingX;
			this.isMissing = matan.GetComponent< Matan >().isMissing;
			this.isMissStart = matan.GetComponent< Matan >().isMissStart;

			this.vX = matan.GetComponent< Matan >().vX;
			this.vY = matan.GetComponent< Matan >().vY;
			this.jump_time = matan.GetComponent< Matan >().jump_time;
			this.free_fall_flyng_time = matan.GetComponent< Matan >().free_fall_flyng_time;
			this.pY = matan.GetComponent< Matan >().pY;
			this.pX = matan.GetComponent< Matan >().pX;
			this.brake_v0 = matan.GetComponent< Matan >().brake_v0;
			// The velocity is stored as two separate floats rather than as a Vector2.
			Vector2 v = matan.GetComponent< Rigidbody2D >().velocity;
			this.veloX = v.x;
			this.veloY = v.y;
		}
	}
}
