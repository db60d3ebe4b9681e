using UnityEngine;

public class MenuTitle : UnityEngine.MonoBehaviour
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
    /// Places the element at world coordinates.
    /// </summary>
    public void Initialize(float x, float y)
    {
        this.GetComponent<Transform>().position = new Vector2(x, y);

    }
}
