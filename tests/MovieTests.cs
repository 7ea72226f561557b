/*
 * Drives an engine's movie commands through scenario rows and checks their effect on one scene
 * object that holds a video player. Each test calls LoadHome first, because that sets the engine
 * and movie fields the other members read. It then feeds rows with Row, advances time with
 * Host.Run or Host.Step, and asserts on the player, the object and the engine's playing flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Utage;
using Xunit;

/// <summary>Movie* rows on the home screen's homeMovie player (job 17).</summary>
public class MovieTests : HostTest
{
    AdvEngine engine;
    GameObject movie;
    VideoPlayer Player => movie.GetComponent<VideoPlayer>();

    /// <summary>The home scene: the engine and the homeMovie image with its player; clips VOICE01/02.</summary>
    void LoadHome(params string[] clips)
    {
        // Clips sit under TS/Movie/, where a plain clip name in a MovieStart row is looked up.
        foreach (var c in clips) Host.RegisterAsset("TS/Movie/" + c, new VideoClip(c));
        Host.RegisterScene("Home", () =>
        {
            engine = MakeEngine("Param_ムービー再生中,Bool,false");
            movie = new GameObject("homeMovie", typeof(RawImage), typeof(VideoPlayer), typeof(Canvas));
            // The object starts inactive; MovieStart activates it and MovieStop deactivates it
            // again.
            movie.SetActive(false);
        });
        Host.LoadScene("Home");
    }

    /// <summary>
    /// Reads the Bool parameter declared in MakeEngine, which tracks whether a movie is playing.
    /// </summary>
    bool Playing => engine.Param.GetParameterBoolean("Param_ムービー再生中");

    [Fact]
    public void MovieStartPlaysTheClipOnHomeMovieAndMovieStopStopsIt()
    {
        LoadHome("VOICE01");
        Row(engine, "MovieStart", "VOICE01", "1.5", "TRUE", "FALSE", "0.8");
        Host.Run(0.1f);
        Assert.Equal(1200, movie.GetComponent<Canvas>().sortingOrder);
        Assert.True(movie.activeSelf && Player.isPlaying && Playing);
        Assert.Equal("VOICE01", Player.clip.name);
        Assert.Equal(1.5f, Player.playbackSpeed);
        Assert.Equal(0.8f, Player.audibleVolume, 3);
        Assert.True(movie.GetComponent<RawImage>().enabled);

        Row(engine, "MovieStop");
        // MovieStop takes effect with no step in between, and it also clears the clip.
        Assert.False(movie.activeSelf || Player.isPlaying || Playing);
        Assert.Null(Player.clip);
    }

    [Fact]
    public void EmptyCellsTakeTheDefaults()
    {
        LoadHome("VOICE01");
        Row(engine, "MovieStart", "VOICE01");
        Host.Run(0.1f);
        Assert.True(Player.isPlaying && Player.isLooping);
        // With only the clip given, the player loops at speed 1 and volume 1, and the canvas order
        // is 400 rather than 1200.
        Assert.Equal(400, movie.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(1f, Player.playbackSpeed);
        Assert.Equal(1f, Player.audibleVolume);
    }

    [Fact]
    public void PauseResumeSpeedAndVolumeRows()
    {
        LoadHome("VOICE01");
        Row(engine, "MovieStart", "VOICE01");
        Host.Run(0.1f);
        Row(engine, "MoviePause");
        // Pausing sets the speed to 0; MovieResume then takes the speed from its own cell.
        Assert.Equal(0f, Player.playbackSpeed);
        Row(engine, "MovieResume", "0.5");
        Assert.Equal(0.5f, Player.playbackSpeed);
        Row(engine, "MovieSpeed", "2");
        Assert.Equal(2f, Player.playbackSpeed);

        Row(engine, "MovieVolume", "0");
        Host.Step();
        // A volume of 0 switches the audio output off.
        Assert.Equal(VideoAudioOutputMode.None, Player.audioOutputMode);
        Row(engine, "MovieVolume", "0.25");
        Host.Step();
        Assert.Equal(0.25f, Player.audibleVolume, 3);
        new GameObject("SoundManager").AddComponent<SoundManager>().MasterVolume = 0.5f;
        Host.Step();
        // The row volume is scaled by the SoundManager master volume: 0.25 × 0.5 = 0.125.
        Assert.Equal(0.125f, Player.audibleVolume, 3);
    }

    [Fact]
    public void ArrowKeysChangeSpeedAndClipWhilePlaying()
    {
        LoadHome("VOICE01", "VOICE02");
        Row(engine, "MovieStart", "VOICE01.mp4"); // a file name with its extension
        Host.Run(0.1f);

        Input.Press(KeyCode.UpArrow);
        Host.Step();
        // Each Up press adds 0.1 to the speed: 1.0 becomes 1.1.
        Assert.Equal(1.1f, Player.playbackSpeed, 3);

        Input.Press(KeyCode.RightArrow);
        Host.Run(0.1f);
        Assert.Equal("VOICE02", Player.clip.name);
        // Switching clips keeps the speed that the keys set.
        Assert.Equal(1.1f, Player.playbackSpeed, 3);
        Assert.True(Player.isPlaying);

        Input.Press(KeyCode.RightArrow); // no VOICE03: back to VOICE01
        Host.Run(0.1f);
        Assert.Equal("VOICE01", Player.clip.name);

        Row(engine, "MoviePause");
        Input.Press(KeyCode.UpArrow);
        Input.Press(KeyCode.X);
        Host.Step();
        // While paused, the arrow keys leave the speed at 0.
        Assert.Equal(0f, Player.playbackSpeed);

        Row(engine, "MovieResume");
        Row(engine, "MovieStop");
        Input.Press(KeyCode.UpArrow);
        Host.Step();
        // After MovieStop, Up no longer raises the speed, which stays at 1.
        Assert.Equal(1f, Player.playbackSpeed);
    }

    // Job 17: the raw axis is the stick's own value, so a light push stays under the 0.5 threshold.
    [Fact]
    public void OnlyAStickPushedPastHalfWayChangesTheSpeed()
    {
        LoadHome("VOICE01");
        Row(engine, "MovieStart", "VOICE01");
        Host.Run(0.1f);

        Input.SetAxis("Vertical", 0.3f);
        Host.Step();
        Assert.Equal(1f, Player.playbackSpeed);
        Input.SetAxis("Vertical", 0.8f);
        Host.Step();
        // A push of 0.8 acts like one Up press and adds 0.1.
        Assert.Equal(1.1f, Player.playbackSpeed, 3);
    }

    [Fact]
    public void StartFailsWithoutClipOrTarget()
    {
        LoadHome();
        Row(engine, "MovieStart");
        // Each failure logs an error that names what is missing: the clip cell, the unknown clip
        // name, or the homeMovie object.
        Assert.True(Logged(LogType.Error, "Arg2(clip)"));
        Row(engine, "MovieStart", "Missing");
        Assert.True(Logged(LogType.Error, "Missing"));
        // Neither failed start sets the playing flag.
        Assert.False(Playing);

        // With the target object gone, even MovieStop fails.
        Object.Destroy(movie);
        Row(engine, "MovieStop");
        Assert.True(Logged(LogType.Error, "homeMovie"));
    }

    [Fact]
    public void AResourcesPathClipPlays()
    {
        LoadHome();
        Host.RegisterAsset("Other/BIG01", new VideoClip("BIG01"));
        // The res: prefix loads the clip from the given path outside TS/Movie, and FALSE turns
        // looping off.
        Row(engine, "MovieStart", "res:Other/BIG01", "1", "FALSE");
        Host.Run(0.1f);
        Assert.Equal("BIG01", Player.clip.name);
        Assert.False(Player.isLooping);
    }
}
