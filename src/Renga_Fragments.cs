/*
 * Animates a block breaking into pieces. Initialize places the group one unit above the block,
 * then each FixedUpdate spreads the four corner children diagonally at 1.55 units per second on
 * each axis while the whole group is launched upward.
 */
using UnityEngine;

public class Renga_Fragments : MonoBehaviour {
    private const float V = 1.55f;
    private const float VY0 = 13f;
    private const float G = -100f;

    //  Transform
    private Transform tr;
    private Transform tl_tr;
    private Transform tr_tr;
    private Transform bl_tr;
    private Transform br_tr;

    private float vY;
    private bool isAnimation;

    // Start is called before the first frame update
    void Start() {

    }

    void FixedUpdate() {
        Animation();
    }

    // 初期化
    public void Initialize(Vector3 rengaBlock_position) {
        tr = GetComponent<Transform>();
        tl_tr = tr.Find("TopLeft");
        tr_tr = tr.Find("TopRight");
        bl_tr = tr.Find("BottomLeft");
        br_tr = tr.Find("BottomRight");
        tr.position = rengaBlock_position + new Vector3(0, 1);
    }

    /// 移動
    public void Animation() {

        //  速度計算
        float pointMoved = V * Time.deltaTime;

        tr_tr.localPosition += new Vector3(pointMoved, pointMoved, 0);
        tl_tr.localPosition += new Vector3(-pointMoved, pointMoved, 0);
        br_tr.localPosition += new Vector3(pointMoved, -pointMoved, 0);
        bl_tr.localPosition += new Vector3(-pointMoved, -pointMoved, 0);

        float v = 0;
        // The first step sets the speed to 13 without gravity, and after that -100 slows it. The
        // group peaks after about 0.13 s, roughly 0.85 units up, then keeps falling.
        if (isAnimation == false) {
            v = VY0;
            isAnimation = true;
        } else {
            v = vY + G * Time.deltaTime;
        }

        //  移動
        tr.position = new Vector3(tr.position.x, tr.position.y + v * Time.deltaTime, 0);

        //  速度設定
        vY = v;
    }
}
