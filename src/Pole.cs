using UnityEngine;

/// <summary>
/// Static decor; Initialize places it in world space, InitializeForSet places it relative to its
/// parent.
/// </summary>
public class Pole : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector3(x, y, 0);
    }

    public void InitializeForSet(float x, float y) {
        GetComponent<Transform>().localPosition = new Vector3(x, y, 0);
    }

    /// プレイヤーが触れた時の挙動
    private void OnCollisionEnter2D(Collision2D c) {
    }
}
