/*
 * Snapshots a Fuwacchikun's flags, p, v and Rigidbody2D velocity at construction. All are value
 * types, so later changes to the live object leave the copy unchanged.
 */
using UnityEngine;

namespace Tools
{
    public class PauseDatasForFuwacchikun
    {
        public bool isFlyng { get; private set; }
        public bool isSpawning { get; private set; }

        public Vector2 p ;
        public Vector2 v;

        public Vector2 rb_velocity ;
        public PauseDatasForFuwacchikun( Fuwacchikun sc )
        {
            this.isFlyng = sc.isFlyng;
            this.isSpawning = sc.isSpawning;
            this.p = sc.p;
            this.v = sc.v;
            this.rb_velocity = sc.gameObject.GetComponent<Rigidbody2D>().velocity;
        }
    }
}
