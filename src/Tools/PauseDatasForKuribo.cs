/*
 * Captures a Kuribo's flags, speeds, position, tread counter and Rigidbody2D velocity as value
 * copies when constructed, so the snapshot stays fixed while the live object changes.
 */
using UnityEngine;

namespace Tools
{
    public class PauseDatasForKuribo
    {
        /// <summary>
        /// The true initializer never survives construction, because the constructor overwrites it
        /// with the component's value.
        /// </summary>
        public bool isSleeping { get; private set; } = true;
        public bool isFlyng { get; private set; }
        public bool enteringWall { get; private set; }
        public bool isTreadedOn { get; private set; }

        public float vX { get; private set; }
        public float vY { get; private set; }
        public float pX { get; private set; }
        public float pY { get; private set; }

        public Vector2 v ;
        public int treadedOnFrameCount { get; private set; }

        public PauseDatasForKuribo( GameObject kuribo)
        {
            // If the object has no Kuribo component, sc is null and the first read throws.
            Kuribo sc = kuribo.GetComponent< Kuribo >();
            this.isSleeping = sc.isSleeping;
            this.isFlyng = sc.isFlyng;
            this.enteringWall = sc.enteringWall;
            this.isTreadedOn = sc.isTreadedOn;
            this.vX = sc.vX;
            this.vY = sc.vY;
            this.pX = sc.pX;
            this.pY = sc.pY;
            this.treadedOnFrameCount = sc.treadedOnFrameCount;
            this.v = kuribo.GetComponent<Rigidbody2D>().velocity;
        }
    }
}
