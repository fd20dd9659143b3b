// Shared start for the tests: a fresh game on the engine stand-in, one test at a time.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : System.IDisposable
{
    /// <summary>No script may have raised an error or sent a message that nothing receives.</summary>
    public virtual void Dispose() => Assert.Empty(Engine.Errors);

    protected Play()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
        Engine.Quiet = true;
        Scenes.Boot(freshSave: true);
    }

    /// <summary>Writes a save (stars per stage of each world, coins) and restarts the game on it.</summary>
    protected static void Restart(int coins = 0, params string[] worlds)
    {
        for (int i = 0; i < worlds.Length; i++) PlayerPrefs.SetString("Stars" + i, worlds[i]);
        PlayerPrefs.SetInt("TotalMoney", coins);
        PlayerPrefs.Save();
        Scenes.Boot(freshSave: false);
    }

    protected static GameObject Find(string path) => GameObject.Find(path);
    protected static string Text(string path) => Find(path).GetComponent<TextMesh>().text;

    /// <summary>Taps a button by its box, as a finger would.</summary>
    protected static void Tap(string path) => Engine.Click(Find(path));

    /// <summary>Loads a level (set, stage) and taps GO.</summary>
    protected static Manage StartLevel(int set, int stage)
    {
        StagesParser.currSetIndex = set;
        StagesParser.currStageIndex = stage;
        Find("LifeManager").transform.parent = null; // as the menus do before they load a scene
        Engine.Load(Scenes.FirstLevel + set * 10 + stage);
        Engine.RunFrames(2);
        Tap("GO screen");
        return Find("_GameManager").GetComponent<Manage>();
    }

    /// <summary>Ends the running level at the finish with this many coins and waits for the save.</summary>
    protected static void Win(int coins)
    {
        Find("Monkey").GetComponent<MonkeyController2D>().state = MonkeyController2D.State.stopped;
        Manage.coinsCollected = coins;
        Find("_GameManager").SendMessage("ShowWinScreen");
        Assert.True(Engine.RunUntil(() => Scenes.Get("_GameManager/_GUI/HolderCompleted_Win/BoardCompleted/HoleButtonsNext_Win").GetComponent<Collider>().enabled));
    }
}

/// <summary>
/// A listener on this machine that answers every request with 200, set as the HTTP proxy, so that
/// the scripts' connection checks succeed without reaching out; with answers false its port
/// refuses, so that they fail.
/// </summary>
public sealed class Web : System.IDisposable
{
    readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
    readonly System.Net.IWebProxy before = System.Net.Http.HttpClient.DefaultProxy;

    public Web(bool answers = true)
    {
        listener.Start();
        System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        if (answers)
            System.Threading.Tasks.Task.Run(Serve);
        else
            listener.Stop();
    }

    async System.Threading.Tasks.Task Serve()
    {
        try
        {
            while (true)
            {
                using (System.Net.Sockets.TcpClient client = await listener.AcceptTcpClientAsync())
                {
                    System.IO.Stream stream = client.GetStream();
                    await stream.ReadAsync(new byte[4096], 0, 4096);
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                    await stream.WriteAsync(answer, 0, answer.Length);
                }
            }
        }
        catch (System.Exception) { }
    }

    public void Dispose()
    {
        System.Net.Http.HttpClient.DefaultProxy = before;
        listener.Stop();
    }
}
