/*
 * The camera viewport is fixed to a 2144:1876 aspect and recomputed every frame, with no
 * following.
 */
using UnityEngine;

public class MainCamera_Horm : MonoBehaviour {
    private Camera camera;
    private float WIDTH = 2144;//2144
    private float HEIGHT = 1876;//1876
    void Start () {
        camera = GetComponent<Camera> ();
    }
    private void Update () {
        camera.rect = CalcRect(WIDTH, HEIGHT);
    }
    public Rect CalcRect(float width, float height){
        // The letterbox math is the same as in MainCamera.CalcRect. For example, a 1080x1920
        // portrait window gives scale 2.03, so the height is 0.49, centered at y 0.25.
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
}
