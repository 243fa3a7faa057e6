/*
 * Starts the app the way the player does and checks that startup. Start resets the host, clears
 * the remote's static key time, starts an in-process server on a free port and creates "Main
 * Camera" with Starter. It points queries at the server, then runs one frame, waits for the
 * requests and runs two more frames so the home screen is drawn. The other test classes reuse
 * Start and Drawn. The remaining tests check asset lookup errors and that an easing ends on its
 * target.
 */
using System.Collections.Generic;
using System.Linq;
using com.SoltaTra.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the player runs it, and the rules of what it is built on.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Puts "Main Camera" with Starter up as the example does, against an in-process server.
    /// </summary>
    public static ApiServer.Server Start(string dataPath = null)
    {
        // Passing an earlier persistentDataPath keeps saved data across the restart; null starts
        // fresh.
        Host.Reset(dataPath);
        // The remote's last key time is static and the host's clock starts again at 0.
        TVRemoteControl.KeyUpTime = -1;
        ApiServer.Server server = ApiServer.Server.Start(0);
        new GameObject("Main Camera", typeof(Camera), typeof(Starter));
        // Set before the first Frame, in which Starter begins and sends its info query.
        APIQueryHelper.UrlPrefix = server.Url;
        Host.Frame();
        Host.Wait();
        Host.Frame(2);
        return server;
    }

    public static bool Drawn(string kind, string text)
    {
        return Host.Screen.Any(d => d.Kind == kind && d.Text == text);
    }

    [Fact]
    public void StarterBringsUpTheHomeScreen()
    {
        ApiServer.Server server = Start();
        try
        {
            Assert.Contains(server.Log, line => line.StartsWith("get_info"));
            foreach (string button in new[] { "about", "setting", "music", "startgame" })
            {
                Assert.True(Drawn("button", button), button);
            }
            Assert.True(Drawn("texture", "frame"));
            Assert.True(Drawn("texture", "objectCard"));
            Assert.True(Drawn("texture", "dotSelect"));
            Assert.True(Drawn("texture", "background"));
            Assert.True(SoundPlayer.Player.musicAudio.isPlaying);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AMissingAssetIsLoggedAndNull()
    {
        Host.Reset();
        List<string> lines = new List<string>();
        Host.Output += lines.Add;
        try
        {
            // Both lookups return null, but only one error line is expected, so the Try lookup
            // must stay silent.
            Assert.Null(new LocalResources("Interface").GetTexture("nothing"));
            Assert.Null(new LocalResources("Interface").TryGetGameObject("nothing"));
        }
        finally
        {
            Host.Output -= lines.Add;
        }
        Assert.Equal(new[] { "error: [Interface/nothing] Non Exist" }, lines);
    }

    [Fact]
    public void AnEasingEndsExactlyAtItsTarget()
    {
        Host.Reset();
        Rect last = new Rect();
        bool ended = false;
        Rect target = new Rect(0.1f, 0.3f, 1216.7f, 0.7f);
        // easeInBack overshoots on the way, yet after the 0.3-second run the last value passed
        // must equal the target exactly, fractions included; two frames are not enough, and five
        // are.
        EvaluateAnimation.StartEasingRect(EaseType.easeInBack, new Rect(3, 5, 1536, 9), target, 0.3f, (value) => last = value, () => ended = true);
        Host.Frame(2);
        Assert.False(ended);
        Host.Frame(3);
        Assert.True(ended);
        Assert.Equal(target, last);
    }
}
