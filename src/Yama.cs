using UnityEngine;

public class Yama : MonoBehaviour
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
    /// Sets the world position only.
    /// </summary>
    public void Initialize(float x, float y)
    {
        GetComponent<Transform>().position = new Vector3(x, y);
    }
}
