/*
 * Once Clear is called, the object slides down at 6.2 units per second until it rests at y = -4.
 * InitializeForSet must run before FixedUpdate, which reads tr, because Initialize sets the world
 * position without storing tr.
 */
using UnityEngine;

public class Hata : MonoBehaviour {
    private float VY = 6.2f;
    private bool isClear;
    private Transform tr;
    private void Start(){
    }
    private void FixedUpdate() {
        Debug.Log("hata#fixedupdate:(tr.p.x, y)=(" + tr.position.x + ", " + tr.position.y + ")");

        if(isClear){
            Animation();
        }
    }
    public void Initialize(float x, float y){
        GetComponent<Transform>().position = new Vector3(x, y);
    }
    public void InitializeForSet(float x, float y){
        tr = GetComponent<Transform>();
        tr.localPosition = new Vector3(x, y);
    }
    public void Clear(){
        isClear = true;
    }
    public void Animation() {
        Debug.Log("hata#animation");
        float y = tr.position.y - VY * Time.deltaTime;
        // For example, y -3.9 with a 0.02 step gives -4.024, which is clamped to -4 and ends the
        // slide.
        if(y < -4){
            y = -4;
            isClear = false;
        }
        tr.position = new Vector2(tr.position.x, y);
    }
}
