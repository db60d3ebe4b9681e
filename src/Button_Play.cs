/*
 * Fades a white curtain in after PlayClicked, which also plays this object's AudioSource. Once the
 * curtain is opaque it loads the Home scene in the background and lets it activate LOAD_TIME
 * seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Button_Play : MonoBehaviour
{
    // 変数
    private float ALPHA_RATE = 0.01f;
    private float LOAD_TIME = 1f; // t秒の間、暗転しない

    public GameObject curtain;
    private Image curtain_image;
    private bool isClicked;
    private bool isLoading;
    private float alpha;

    private AsyncOperation loadScene;
    private float load_time;

    private void Start()
    {
        curtain_image = curtain.GetComponent<Image>();
    }

    void FixedUpdate()
    {
        // Button_Playに伴う、カーテンの仕事
        if (isClicked)
        {
            // Tested before the color write, so alpha is clamped to 1 first and alpha * 255 never
            // passes 255 in the byte cast. At 0.01 per fixed step this takes about 101 steps.
            if (alpha > 1f)
            {
                alpha = 1f;
                isClicked = false;
                loadScene = SceneManager.LoadSceneAsync("Home");
                loadScene.allowSceneActivation = false;
                isLoading = true;
            }

            curtain_image.color = new Color32(255, 255, 255, (byte)(alpha * 255));
            alpha += ALPHA_RATE;
        }

        if (isLoading)
        {
            if (load_time > LOAD_TIME)
            {
                loadScene.allowSceneActivation = true;
                isLoading = false;
            }

            load_time += Time.deltaTime;
        }
    }

    // リスナー
    public void PlayClicked()
    {
        isClicked = true;
        GetComponent<AudioSource>().Play();
    }
}
