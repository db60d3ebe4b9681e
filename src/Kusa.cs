using UnityEngine;

/// <summary>
/// Scenery piece; only its placement is set.
/// </summary>
public class Kusa : MonoBehaviour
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
    /// The z coordinate is reset to 0.
    /// </summary>
    public void Initialize(float x, float y) {
        this.GetComponent<Transform>().position = new Vector3(x, y);
    }
}
