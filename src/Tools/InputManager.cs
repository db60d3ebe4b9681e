/*
 * Latches keyboard state between fixed steps. CheckPerUpdate only ever sets flags to true, and
 * ResetPerFixedUpdate copies all thirteen flags into their before_ counterparts and then clears
 * them. A press, hold or release seen in any frame since the last reset therefore stays visible
 * until the next reset. The before_ values hold what the previous reset saw, and without a reset
 * the flags stay true.
 */
using UnityEngine;
namespace Tools
{
    public class InputManager : Object
    {
        public bool left{ get; private set; }
        public bool left_up{ get; private set; }
        public bool right{ get; private set; }
        public bool right_up{ get; private set; }
        public bool space_down{ get; private set; }
        public bool space_keep{ get; private set; }
        public bool space_up{ get; private set; }
        public bool b_down{ get; private set; }
        public bool b_keep{ get; private set; }
        public bool b_up{ get; private set; }
        public bool down_down{ get; private set; }
        public bool down_keep{ get; private set; }
        public bool down_up{ get; private set; }

        public bool before_left{ get; private set; }
        public bool before_left_up{ get; private set; }
        public bool before_right{ get; private set; }
        public bool before_right_up{ get; private set; }
        public bool before_space_down{ get; private set; }
        public bool before_space_keep{ get; private set; }
        public bool before_space_up{ get; private set; }
        public bool before_b_down{ get; private set; }
        public bool before_b_keep{ get; private set; }
        public bool before_b_up{ get; private set; }
        public bool before_down_down{ get; private set; }
        public bool before_down_keep{ get; private set; }
        public bool before_down_up{ get; private set; }

        public void CheckPerUpdate()
        {
            // GetKeyDown and GetKey both set left, so a first-press frame and a held frame look
            // identical. Left and right have no separate down and keep flags, only the shared flag
            // plus an _up flag.
            if( Input.GetKeyDown( KeyCode.LeftArrow ) ) 
            {
                this.left = true;
            }
            if( Input.GetKey(KeyCode.LeftArrow) ) 
            {
                this.left = true;
            }
            if(Input.GetKeyUp( KeyCode.LeftArrow ) )
            {
                this.left_up = true;
            }
            if( Input.GetKeyDown( KeyCode.RightArrow ) ) 
            {
                this.right = true;
            }
            if( Input.GetKey(KeyCode.RightArrow) ) 
            {
                this.right = true;
            }
            if(Input.GetKeyUp( KeyCode.RightArrow ) )
            {
                this.right_up = true;
            }
            if( Input.GetKeyDown(KeyCode.B))
            {
                this.b_down = true;
            }
            if( Input.GetKey(KeyCode.B) )
            {
                this.b_keep = true;
            }
            if(Input.GetKeyUp(KeyCode.B))
            {
                this.b_up = true;
            }
            if( Input.GetKeyDown(KeyCode.Space))
            {
                this.space_down = true;
            }
            if( Input.GetKey(KeyCode.Space) )
            {
                this.space_keep = true;
            }
            if(Input.GetKeyUp(KeyCode.Space))
            {
                this.space_up = true;
                Debug.Log ("MoveY;space_up");
            }
            if( Input.GetKeyDown(KeyCode.DownArrow))
            {
                this.down_down = true;
            }
            if( Input.GetKey(KeyCode.DownArrow) )
            {
                this.down_keep = true;
            }
            if(Input.GetKeyUp(KeyCode.DownArrow))
            {
                this.down_up = true;
            }
        }

        /// <summary>
        /// Also true when only left_up is set. On the release frame GetKey is already false, but
        /// the release still counts as left input.
        /// </summary>
        public bool IsLeftArrow()
        {
            if(this.left == true || this.left_up == true)
            {
                return true;
            }
            return false;
        }

        public bool IsRightArrow()
        {
            if(this.right == true || this.right_up == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IsB and IsSpace treat press, hold and release frames alike. The down-arrow flags are
        /// only readable through their properties.
        /// </summary>
        public bool IsB()
        {
            if(this.b_down == true || this.b_keep == true|| this.b_up == true)
            {
                return true;
            }
            return false;
        }

        public bool IsSpace()
        {
            if(this.space_down == true || this.space_keep == true || this.space_up == true)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The before_ copies must be taken before the chained assignment clears every current
        /// flag; otherwise they would all read false.
        /// </summary>
        public void ResetPerFixedUpdate()
        {
            before_left = left;
            before_left_up = left_up;
            before_right = right;
            before_right_up = right_up;
            before_space_down = space_down;
            before_space_keep = space_keep;
            before_space_up = space_up;
            before_b_down = b_down;
            before_b_keep = b_keep;
            before_b_up = b_up;
            before_down_down = down_down;
            before_down_keep = down_keep;
            before_down_up = down_up;

            down_up = down_keep = down_down = b_up = b_keep = b_down = space_up = space_keep = space_down = right_up = right = left_up = left = false;
        }
    }
}
