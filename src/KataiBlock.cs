using UnityEngine;

/** アイテムを出せない感じの固いブロック */
public class KataiBlock : MonoBehaviour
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
    /// Only places the block; this block has no other behaviour.
    /// </summary>
    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector3(x, y);
    }
}
