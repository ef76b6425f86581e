using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the console does, with a preferences file of its own and the
// internet check pointed at a closed port on this machine (offline), and plays it with the
// console's commands.
public abstract class Play : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    TcpListener server;
    protected Program game;

    protected Scene scene => game.scene;
    protected PlayerController ship => scene.playerController;

    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        Input.acceleration = Vector3.zero;
        game = new Program();
    }

    public void Dispose()
    {
        Engine.UnloadScene();
        server?.Stop();
        Advertisement.viewerResult = ShowResult.Finished;
        File.Delete(prefs);
    }

    // Quits, lets what was saved be changed, and starts the game anew.
    protected void StartWith(Action saved)
    {
        Engine.UnloadScene();
        saved();
        game = new Program();
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) game.Run(command);
    }

    protected CanvasGroup Screen(string name) => scene.Part<CanvasGroup>(name);
    protected bool Shown(string name) => Screen(name).alpha == 1 && Screen(name).interactable;
    protected string Text(string name) => scene.Part<Text>(name).text;
    protected float[] Health => new[] { "health 1", "health 2", "health 3" }.Select(h => scene.Part<Image>(h).fillAmount).ToArray();
    protected bool Playing(string sound) => scene.sounds.Any(s => s.name == sound && s.source.isPlaying);
    protected List<GameObject> Tagged(string tag) => Engine.objects.Where(o => o.CompareTag(tag) && o.activeInHierarchy).ToList();
    protected static string Meters(uint score) => Utility.GetStringWithSpaceBetweenCharacters(score.ToString()) + " m";

    // A run with the enemy manager switched off, so nothing can hit the ship.
    protected void PlayAlone()
    {
        scene.enemyManager.SetActive(false);
        Do("click play");
    }

    // Steers the ship to x by tilting, a frame at a time.
    protected void SteerTo(float x)
    {
        for (int i = 0; i < 200 && Math.Abs(ship.transform.position.x - x) > 0.2f; i++)
            Do(ship.transform.position.x < x ? "tilt 0.1" : "tilt -0.1", "wait 0.03");
        Do("tilt 0");
    }

    // The next enemy coming, once it has taken its place ahead.
    protected GameObject NextEnemy()
    {
        for (int i = 0; i < 300; i++, Do("wait 0.03"))
        {
            GameObject enemy = Tagged("Enemy").FirstOrDefault(e => e.transform.position.z > 20 && e.transform.position.z < 59);
            if (enemy != null) return enemy;
        }
        throw new Exception("no enemy came");
    }

    protected void Crash()
    {
        SteerTo(NextEnemy().transform.position.x);
        for (int i = 0; i < 300 && scene.player.activeSelf; i++) Do("wait 0.03");
    }

    // Plays a run and flies into an enemy with each of the three lives.
    protected void LoseAllLives()
    {
        Do("click play");
        for (int life = 0; life < 3; life++)
        {
            if (life > 0) Do("wait 4");
            Crash();
        }
    }

    // Answers every request with 200, as the internet does: the proxy that the check goes through.
    protected void Online()
    {
        server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                using TcpClient client = await server.AcceptTcpClientAsync();
                NetworkStream stream = client.GetStream();
                await stream.ReadAsync(new byte[4096]);
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            }
        });
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
    }
}
