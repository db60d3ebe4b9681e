using UnityEngine;

public class Shiro_Hata : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Initialize(float x, float y)
    {
        GetComponent<Transform>().position = new Vector3(x, y);
    }

    /// <summary>
    /// Sets the position relative to the parent, unlike Initialize, which sets the world position.
    /// </summary>
    public void InitializeForSet(float x, float y)
    {
        GetComponent<Transform>().localPosition = new Vector3(x, y);
    }
}
