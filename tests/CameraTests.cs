// Camera: MainCamera follows the player rightward only up to near the map's end, moves for the
// underground, and both cameras letterbox the view for the window's aspect.
using UnityEngine;
using Xunit;

public class CameraTests
{
    [Fact]
    public void CameraFollowsThePlayer()
    {
        Game.Play();
        Transform camera = Game.Find("Main Camera").transform;
        Matan m = Game.Player;
        Keys.Hold(KeyCode.RightArrow, 1.5f);
        Game.Run(0.6f);
        Assert.True(m.rb.position.x > 2);
        Assert.Equal(m.rb.position.x, camera.position.x);
        float x = camera.position.x;
        Keys.Hold(KeyCode.LeftArrow, 1.5f);
        Assert.True(m.rb.position.x < x - 2);
        Assert.Equal(x, camera.position.x);

        m.rb.position = new Vector2(Game.Manager.GetMaxPositionX() - 8, -4);
        Game.Run(0.04f);
        Assert.Equal(Game.Manager.GetMaxPositionX() - 8, camera.position.x);
        m.rb.position = new Vector2(Game.Manager.GetMaxPositionX() - 2, -4);
        Game.Run(0.04f);
        Assert.Equal(Game.Manager.GetMaxPositionX() - 8, camera.position.x);

        Game.Find("Main Camera").SendMessage("GoToUnderground");
        Assert.Equal(new Vector3(-16.5f, 0, -10), camera.position);
        Assert.Equal(Color.black, camera.GetComponent<Camera>().backgroundColor);
        Game.Run(0.04f);
        Assert.Equal(-16.5f, camera.position.x);
        Game.Find("Main Camera").SendMessage("GoToOverWorld", new Vector3(20, 0, -10));
        Assert.Equal(new Vector3(20, 0, -10), camera.position);

        // The window is 1920 x 1080: wider than 2144 x 1876, so bars stand left and right; taller than
        // 2000 x 1000, so bars stand above and below.
        MainCamera main = camera.GetComponent<MainCamera>();
        Rect wide = camera.GetComponent<Camera>().rect;
        Assert.Equal(0.643f, wide.width, 0.001f);
        Assert.Equal((1 - wide.width) / 2, wide.x, 0.001f);
        Assert.Equal(1f, wide.height);
        Rect tall = main.CalcRect(2000, 1000);
        Assert.Equal(1f / 1.125f, tall.height, 0.001f);
        Assert.Equal((1 - tall.height) / 2, tall.y, 0.001f);
        Assert.Equal(1f, tall.width);

        Game.Load("Home");
        Game.Run(0.02f);
        Assert.Equal(wide.width, Game.Find<Camera>("MainCamera").rect.width);
        Assert.Equal(tall.height, Game.Find<MainCamera_Horm>("MainCamera").CalcRect(2000, 1000).height);
    }
}
