/*
 * Initialize places this object at (x, y) with z 0; it has no other behavior.
 */
using UnityEngine;

public class Kumo : MonoBehaviour {
    void Start () {
    }
    void Update () {
    }
    public void Initialize(float x, float y){
        GetComponent<Transform>().position = new Vector3(x, y);
    }
}
