using UnityEngine;

public class Moyashi : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Places the object in world space; z becomes 0 through the Vector2 conversion.
    /// </summary>
    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector2(x, y);
    }
}
