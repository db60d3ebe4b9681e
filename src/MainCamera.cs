/*
 * The camera keeps the view at a fixed 2144:1876 aspect by recomputing the viewport rect every
 * frame. In physics steps it follows the object named "Matan(Clone)" horizontally. Start looks up
 * that object and GameManager by name, so both must exist by then. GoToUnderground parks the
 * camera at a fixed spot on black and stops following until GoToOverWorld restores the background
 * and moves it to the given position.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour {
    private Transform tr, matan_tr;
    private Camera camera;
    private GameObject matan;
    private GameManager gameManager;
    private Color32 over_background;
    private void Start () {
        matan = GameObject.Find("Matan(Clone)");
        tr = GetComponent<Transform> ();
        matan_tr = matan.GetComponent<Transform> ();
        gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
        camera = GetComponent<Camera> ();
        over_background = new Color32(104, 136, 255, 0);
        
        if (is_16_debug) {
            tr.position = new Vector3 (-16, 0, -10);
        }
    }
    private void Update () {
        camera.rect = CalcRect(WIDTH, HEIGHT);
    }
    public Rect CalcRect(float width, float height){
        // When the window is taller than the target (scale >= 1), the viewport keeps full width
        // and is centered vertically; otherwise it keeps full height and is centered horizontally.
        // For example, a 1920x1080 window against a 0.875 target gives scale 0.643, so x is 0.179
        // and width is 0.643.
        float targetAspect = height / width;

        // 現在の比率
        float windowAspect = (float)Screen.height / (float)Screen.width;

        // 比率
        float scale = windowAspect / targetAspect;

        // デフォルトのRECT
        Rect rect = new Rect(0, 0, 1, 1);

        // 固定したい比率の方が大きい
        if(scale >= 1.0f) {
            rect.x = 0;
            rect.y = (1.0f - 1.0f / scale) / 2.0f;
            rect.width = 1.0f;
            rect.height = 1.0f / scale;
        // 現在の比率の方が大きい
        } else {
            rect.x = (1.0f - scale) / 2.0f;
            rect.y = 0;
            rect.width = 1.0f * scale;
            rect.height = 1.0f;
        }

        return rect;
    }
    private float WIDTH = 2144;//2144
    private float HEIGHT = 1876;//1876
    private void FixedUpdate(){
        if (is_16_debug) {
            return;
        }
        if (matan == null) {
            return;
        }
        if (isUnder) {
            return;
        }
        if (!debug_isLeftOk) {
            // By default the camera only moves right, snapping its x to Matan's. It stops once
            // Matan.x + 0.5 passes GetMaxPositionX() - 7, while debug_isLeftOk lets it follow both
            // ways.
            if (tr.position.x < matan_tr.position.x && matan_tr.position.x + 0.5f <= gameManager.GetMaxPositionX () - 7) {
                float d = matan_tr.position.x - tr.position.x;
                tr.position += new Vector3(d ,0 ,0);
            }
        } else {
            float d = matan_tr.position.x - tr.position.x;
            tr.position += new Vector3(d ,0 ,0);
        }
    }
    public void GoToUnderground(){
        isUnder = true;
        camera.backgroundColor = Color.black;
        tr.position = new Vector3(-16.5f, 0, -10);
    }
    public void GoToOverWorld(Vector3 nextPosition){
        Debug.Log("mainCamera#GoToOverWorld");
        isUnder = false;
        camera.backgroundColor = over_background;
        tr.position = nextPosition;
    }

    public bool debug_isLeftOk;
    public bool is_16_debug;

    private bool isUnder;
    
}
