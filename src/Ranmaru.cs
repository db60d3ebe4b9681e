using UnityEngine;

/// <summary>
/// Static decor placed relative to its parent; z becomes 0.
/// </summary>
public class Ranmaru : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    void FixedUpdate()
    {

    }

    public void InitializeForSet(float x, float y) {
        this.gameObject.transform.localPosition = new Vector2(x, y);
    }
}
