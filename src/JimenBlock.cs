using UnityEngine;

/** 地面オブジェクト */
public class JimenBlock : MonoBehaviour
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
    /// Only places the block; nothing else is set up here.
    /// </summary>
    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector3(x, y);
    }
}
