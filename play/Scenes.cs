// Stands for the scenes of the Unity project (Title, Home and Play), built in code with the objects, UI
// and public fields that the scripts find and use; registered under the names the scripts load.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    private static bool registered;

    /// <summary>Registers the prefabs, the three scenes and the project's script execution order once.</summary>
    public static void Register()
    {
        if (registered) return;
        registered = true;
        Prefabs.Register();
        // Matan runs after the other scripts: its sensors and the blocks read the flags that it resets at
        // the end of its step.
        Engine.ExecutionOrder(typeof(Matan), 100);
        Engine.RegisterScene("Title", Title);
        Engine.RegisterScene("Home", Home);
        Engine.RegisterScene("Play", Play);
    }

    private static void Title()
    {
        GameObject curtain = Ui<Image>("Curtain", "");
        curtain.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        GameObject button = new GameObject("Button_Play", typeof(RectTransform), typeof(AudioSource), typeof(Button_Play));
        button.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/SEs/click");
        button.GetComponent<Button_Play>().curtain = curtain;
    }

    private static void Home()
    {
        GameManager_Home home = new GameObject("GameManager_Home", typeof(GameManager_Home)).GetComponent<GameManager_Home>();
        new GameObject("MainCamera", typeof(Camera), typeof(MainCamera_Horm)).transform.position = new Vector3(0, 0, -10);
        Ui<Image>("Background", "");
        Ui<Text>("Text_Home_C", "©MATAN");
        Ui<Text>("Text_Menu_Matan", "MATAN");
        Ui<Text>("Text_PressSpace", "PRESS SPACE");
        (home.changeScene_world, home.changeScene_mario, home.changeScene_closs, home.changeScene_life) = ChangeScene(Matan.life.ToString());
    }

    private static void Play()
    {
        GameObject wall = Prefabs.Make("BottomWall", "BottomBorder", "Images/BottomWall", 1, 1, typeof(BoxCollider2D));
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(MainCamera));
        camera.transform.position = new Vector3(0, 0, -10);
        GameManager gm = new GameObject("GameManager", typeof(AudioSource), typeof(GameManager)).GetComponent<GameManager>();
        gm.mainCamera = camera;
        new GameObject("UIs", typeof(RectTransform), typeof(Canvas));
        Ui<Image>("Background", "").GetComponent<Image>().color = Color.clear;
        Ui<Text>("Text_Mode", "MARIO");
        Ui<Text>("Text_Score", "000000");
        Ui<Image>("Nice", "");
        gm.text_nice = Ui<Text>("Text_Nice", "").GetComponent<Text>();
        Ui<Text>("Text_World_Title", "WORLD");
        Ui<Text>("Text_World", "1-1");
        Ui<Text>("Text_Time_Title", "TIME");
        Ui<Text>("Text_Time", "");
        Hidden<Text>("Text_Home_C", "©MATAN");
        Hidden<Text>("Text_PressSpace", "PRESS SPACE");
        (gm.changeScene_world, gm.changeScene_mario, gm.changeScene_closs, gm.changeScene_life) = ChangeScene("");
        gm.text_gameOver = Hidden<Text>("Text_GameOver", "GAME OVER");
        gm.text_years_number = Hidden<Text>("Text_Years_Number", "20");
        gm.text_years = Hidden<Text>("Text_Years", "YEARS");
        gm.text_happyBirthDay = Hidden<Text>("Text_HappyBirthday", "HAPPY BIRTHDAY");
        gm.image_baroon = Hidden<Image>("Image_Baroon", "");
        foreach (string panel in new[] { "Panel_HappyBirthday", "Panel_Background_Image", "Image_Left_Paper", "Image_Right_Paper", "Image_Kirakira_alpha", "Image_Kirakira_white" })
            Ui<Image>(panel, "");
    }

    /// <summary>The hidden world, player, cross and lives shown between scenes.</summary>
    private static (Text, Image, Text, Text) ChangeScene(string life) =>
        (Hidden<Text>("ChangeScene_World", "WORLD 1-1"), Hidden<Image>("ChangeScene_Mario", ""), Hidden<Text>("ChangeScene_Closs", "×"),
            Hidden<Text>("ChangeScene_Life", life));

    /// <summary>A UI object with a RectTransform and a Text or an Image.</summary>
    private static GameObject Ui<T>(string name, string text) where T : Graphic
    {
        GameObject g = new GameObject(name, typeof(RectTransform), typeof(T));
        if (g.GetComponent<T>() is Text t) t.text = text;
        return g;
    }

    private static T Hidden<T>(string name, string text) where T : Graphic
    {
        T g = Ui<T>(name, text).GetComponent<T>();
        g.enabled = false;
        return g;
    }
}
