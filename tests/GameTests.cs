using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's scenes and plays input as the program does, then reads the screen and the log.</summary>
public sealed class GameTests : IDisposable
{
    /// <summary>
    /// Walks with W and D for 120 frames, then with W alone for 60, then waits 250 frames; with
    /// "button PLAY; " cut off it finishes a run already under way.
    /// </summary>
    const string Finish = "button PLAY; frames 2; hold W; hold D; frames 120; release D; frames 60; release W; frames 250";
    const string OntoPlatform = "button PLAY; frames 2; hold D; frames 20; press Space; frames 30; release D";
    readonly LeaderboardService service = new LeaderboardService();
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own service and log, and
    /// starts the game pointed at that service's Url.
    /// </summary>
    public GameTests()
    {
        Console.SetError(log);
        Scenes.Start(service.Url);
    }

    public void Dispose() => service.Dispose();

    /// <summary>
    /// The pieces are trimmed, so "hold W; frames 10" becomes the lines "hold W" and "frames 10";
    /// no command can hold a semicolon or keep trailing spaces.
    /// </summary>
    static string Run(string script)
    {
        StringWriter screen = new StringWriter();
        Program.Play(new StringReader(string.Join('\n', script.Split(';').Select(c => c.Trim()))), screen);
        return screen.ToString();
    }

    /// <summary>
    /// The name must be followed by a space, so Line(s, "Mask") skips a "MaskOutline ..." line;
    /// null means the object is not listed, which tests use to show it is gone.
    /// </summary>
    static string Line(string screen, string name) =>
        screen.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(name + " "));

    /// <summary>
    /// Reads the numbers between the line's first " (" and the next ")": "Player (1.50, 2.00,
    /// -3.25) ..." gives [1.5, 2, -3.25]. The invariant culture keeps the dot as decimal sign; a
    /// name not on screen makes it throw.
    /// </summary>
    static float[] At(string screen, string name)
    {
        string line = Line(screen, name);
        return line[(line.IndexOf(" (") + 2)..line.IndexOf(')', line.IndexOf(" ("))].Split(", ").Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
    }

    static float Frame(string script, string name, int axis) => At(Run(script + "; show"), name)[axis];

    /// <summary>Plays frame by frame until the screen meets the condition; returns that screen.</summary>
    static string Until(Func<string, bool> condition)
    {
        for (int i = 0; i < 600; i++)
        {
            string screen = Run("frames 1; show");
            if (condition(screen)) return screen;
        }
        throw new Xunit.Sdk.XunitException("the screen never met the condition");
    }

    /// <summary>
    /// Rounds to one decimal; adding 0f turns a -0, as from -0.04, into 0.
    /// </summary>
    static float[] Rounded(float[] position) => position.Select(v => MathF.Round(v, 1) + 0f).ToArray();

    /// <summary>
    /// Split gives one piece more than there are matches: a log with "jump" twice splits into three
    /// pieces, giving 2.
    /// </summary>
    int Count(string text) => log.ToString().Split(text).Length - 1;

    [Fact]
    public void Walking_speeds_up_turns_to_face_the_way_and_animates()
    {
        // Walking left makes x fall: if the first ten frames end at -1 and the next ten at -3,
        // second - first is -2, below -1, so the later ten went farther. This reads first as the
        // distance of the first ten frames, taking the start to be x 0.
        float first = Frame("button PLAY; frames 2; hold LeftArrow; frames 10", "Player", 0);
        float second = Frame("frames 10", "Player", 0);
        Assert.True(second - first < first, "the second ten frames cover more ground");
        Assert.Contains("facing -90 isWalking=True", Run("show"));
        Assert.Contains("facing 180 isWalking=False", Run("release LeftArrow; hold S; frames 20; release S; frames 1; show"));
    }

    [Fact]
    public void Jump_rises_plays_the_sound_and_lands()
    {
        string up = Run("button PLAY; frames 2; press Space; frames 10; show");
        Assert.True(At(up, "Player")[1] > 1.5f);
        Assert.Contains("isJumping=True", Line(up, "Player"));
        Assert.Equal(1, Count("PlayOneShot jump"));
        string down = Run("frames 30; show");
        // The player stands at y 1 after landing, so y above 1.5 earlier means the jump lifted it;
        // precision 2 compares both values rounded to two decimals.
        Assert.Equal(1f, At(down, "Player")[1], 2);
        Assert.Contains("isJumping=False", Line(down, "Player"));
    }

    [Fact]
    public void A_jump_pressed_in_the_air_waits_in_the_buffer_but_never_doubles()
    {
        // The second Space comes 12 frames into the jump and no jump follows in the next 14
        // frames, so that press was not kept.
        Run("button PLAY; frames 2; press Space; frames 12; press Space; frames 14");
        Assert.Equal(1, Count("PlayOneShot jump"));
        // One Space jumps from the ground; the next, 21 frames in, is held back and fires between
        // 2 and 6 frames later, making the third sound.
        Run("press Space; frames 21; press Space; frames 2");
        Assert.Equal(2, Count("PlayOneShot jump"));
        Run("frames 4");
        Assert.Equal(3, Count("PlayOneShot jump"));
    }

    [Fact]
    public void Off_the_edge_a_jump_is_allowed_for_coyote_time_and_the_fall_is_capped()
    {
        Run("button PLAY; frames 2; hold W");
        Until(s => At(s, "Player")[1] < 0.999f);
        Run("release W; frames 2; press Space; frames 3");
        Assert.Equal(1, Count("PlayOneShot jump"));
        // Once the coyote jump has fallen below ledge height, a Space 8 frames later is refused,
        // so the count stays 1.
        Until(s => At(s, "Player")[1] < 0.999f);
        Run("frames 8; press Space; frames 2");
        Assert.Equal(1, Count("PlayOneShot jump"));
        // By now the fall speed has reached its cap, so the next 60 frames lower y by exactly 20,
        // to one decimal.
        float y = Frame("frames 60", "Player", 1);
        Assert.Equal(-20f, Frame("frames 60", "Player", 1) - y, 1);
    }

    [Fact]
    public void The_platform_waits_at_each_end_and_carries_the_player_both_ways()
    {
        Run(OntoPlatform);
        // Standing on the platform reads y 1.5; the platform at x 8 both now and 40 frames later
        // shows it waiting at that end.
        string there = Run("frames 140; show");
        Assert.Equal(8f, At(there, "MovingPlatform")[0], 2);
        Assert.Equal(1.5f, At(there, "Player")[1], 2);
        string waited = Run("frames 40; show");
        Assert.Equal(8f, At(waited, "MovingPlatform")[0], 2);
        string back = Run("frames 100; show");
        // moved is how far the platform came back in 100 frames; the player's x must change by the
        // same amount, to one decimal.
        float moved = At(there, "MovingPlatform")[0] - At(back, "MovingPlatform")[0];
        Assert.True(moved > 1f);
        Assert.Equal(moved, At(there, "Player")[0] - At(back, "Player")[0], 1);
    }

    [Fact]
    public void On_the_platform_edge_that_only_the_collision_finds_the_player_is_carried_from_the_landing()
    {
        Run("button PLAY; frames 62; hold D; hold W; frames 2; release W; frames 26; release D; frames 262; press Space; frames 12");
        string landed = Until(s => At(s, "Player")[1] < 1.501f);
        string later = Run("frames 10; show");
        // lag is the player's travel minus the platform's over the 10 frames after landing: if the
        // platform moves 0.5 and the player 0.505, lag is 0.005, inside ±0.012.
        float lag = At(later, "Player")[0] - At(landed, "Player")[0] - (At(later, "MovingPlatform")[0] - At(landed, "MovingPlatform")[0]);
        Assert.InRange(lag, -0.012f, 0.012f);
        Assert.Equal(1.5f, At(later, "Player")[1], 2);
    }

    [Fact]
    public void The_Deadly_block_freezes_flashes_and_drags_the_player_back_then_restores_all()
    {
        Run("button PLAY; frames 2; hold S");
        Until(s => s.StartsWith("scene Level1 timeScale 0"));
        Run("release S");
        List<string> sequence = new List<string>();
        // Every screen is kept until timeScale reads 1 again; freeze, flash and drag back last 150
        // to 160 frames.
        string after = Until(s => { sequence.Add(s); return s.StartsWith("scene Level1 timeScale 1"); });
        Assert.InRange(sequence.Count, 150, 160);
        Assert.Contains(sequence, s => Line(s, "Player").Contains(" hidden "));
        Assert.Contains(sequence, s => Line(s, "HandCursor") != null && At(s, "Player")[2] > -3f && At(s, "Player")[2] < -1f);
        Assert.Equal(new[] { 0f, 1f, 0f }, At(after, "Player"));
        Assert.DoesNotContain(" hidden ", Line(after, "Player"));
        Assert.Null(Line(after, "HandCursor"));
        Assert.True(Frame("hold W; frames 10", "Player", 2) > 0.3f, "the player moves again");
    }

    [Fact]
    public void Letters_are_counted_and_removed()
    {
        string screen = Run("button PLAY; frames 2; hold W; frames 60; show");
        Assert.Null(Line(screen, "Lettera_A"));
        Assert.Null(Line(screen, "Lettera_B"));
        Assert.Contains("Lettere raccolte: 2", log.ToString());
    }

    [Fact]
    public void Masks_switch_only_after_the_pickup_and_wrap_both_ways()
    {
        // Before the RGB pickup a right click leaves the ground Red: switching needs the pickup.
        Run("button PLAY; frames 2; click right; frames 1");
        Assert.Contains("material=Red", Line(Run("show"), "Ground"));
        Run("hold A; frames 45; release A; frames 5");
        Assert.Contains("PlayOneShot rgb", log.ToString());
        Assert.Null(Line(Run("show"), "RGB_Mesh"));
        // After the pickup, right goes from Red to Green: MaskGreen replaces MaskRed, GreenWall
        // leaves the screen and RedWall stays. Left then goes back to Red, Red wraps to Blue, and
        // right wraps Blue to Red.
        string green = Run("click right; frames 1; show");
        Assert.Contains("material=Green", Line(green, "Ground"));
        Assert.NotNull(Line(green, "MaskGreen"));
        Assert.Null(Line(green, "MaskRed"));
        Assert.Null(Line(green, "GreenWall"));
        Assert.NotNull(Line(green, "RedWall"));
        Assert.Contains("material=Red", Line(Run("click left; frames 1; show"), "GreenWall"));
        Assert.Contains("material=Blue", Line(Run("click left; frames 1; show"), "Ground"));
        Assert.Contains("material=Red", Line(Run("click right; frames 1; show"), "Ground"));
        Assert.StartsWith("scene Level1_Red ", Run("button Button_LoadScene; frames 1; show"));
    }

    [Fact]
    public void Switching_into_a_wall_of_another_layer_kills()
    {
        // Switching the mask here puts the player inside a wall of the new layer, which freezes
        // the game like a death; 170 frames later the player is back at (0, 1, 0).
        Run("button PLAY; frames 2; hold A; frames 80; release A; frames 20; click right; frames 2");
        Assert.StartsWith("scene Level1 timeScale 0", Run("show"));
        Assert.Equal(new[] { 0f, 1f, 0f }, Rounded(At(Run("frames 170; show"), "Player")));
    }

    [Fact]
    public void The_mask_follows_the_cursor_and_E_and_Q_scale_it_with_its_outline()
    {
        string doubled = Run("button PLAY; frames 2; mouse 100 200; press E; frames 1; show");
        Assert.Contains("ui (100.00, 200.00) scale 2", Line(doubled, "Mask"));
        Assert.Contains("ui (100.00, 200.00) scale 2", Line(doubled, "MaskOutline"));
        string halved = Run("press Q; frames 1; press Q; frames 1; show");
        Assert.Contains("scale 0.5", Line(halved, "Mask"));
        Assert.Contains("scale 0.5", Line(halved, "MaskOutline"));
    }

    [Fact]
    public void The_slider_handles_follow_the_pointer_between_min_and_max()
    {
        string quarter = Run("button PLAY; frames 2; mouse 480 270; frames 1; show");
        Assert.Contains("(680.00, 60.00)", Line(quarter, "HandleX"));
        Assert.Contains("(60.00, 370.00)", Line(quarter, "HandleY"));
        // -50 and 5000 lie off screen, so the handles stop at their ends: 400 for HandleX and 880
        // for HandleY.
        string outside = Run("mouse -50 5000; frames 1; show");
        Assert.Contains("(400.00, 60.00)", Line(outside, "HandleX"));
        Assert.Contains("(60.00, 880.00)", Line(outside, "HandleY"));
    }

    [Fact]
    public void The_dripper_drops_every_interval_and_the_drop_goes_on_arrival()
    {
        // 120 frames after PLAY no drop exists; 30 frames later one falls at x -8, z 8, and 31
        // frames after that it has arrived and is gone.
        Assert.Null(Line(Run("button PLAY; frames 2; frames 118; show"), "Drop(Clone)"));
        string falling = Run("frames 30; show");
        float[] drop = At(falling, "Drop(Clone)");
        Assert.Equal(new[] { -8f, 8f }, new[] { drop[0], drop[2] });
        Assert.InRange(drop[1], 1.1f, 4f);
        Assert.Null(Line(Run("frames 31; show"), "Drop(Clone)"));
    }

    [Fact]
    public void The_last_goal_ends_the_game_and_the_popup_counts_up_until_X_closes_it()
    {
        Assert.StartsWith("scene Level2 ", Run("button PLAY; frames 2; hold W; hold D; frames 120; release W; release D; show"));
        string counting = Run("hold W; frames 90; release W; show");
        Assert.StartsWith("scene MainMenu ", counting);
        Assert.Contains("Deaths: 0 | Masks changed: 0", Line(counting, "StatsText"));
        string done = Run("frames 250; show");
        Assert.Matches("Total Time: 00:0[2-4] \\| Deaths: 0 \\| Masks changed: 0", Line(done, "StatsText"));
        Assert.Null(Line(Run("button X; show"), "CompletionPopup"));
    }

    [Fact]
    public void The_stats_count_deaths_and_masks_and_PLAY_starts_again_from_zero()
    {
        // One death by switching into a wall and two switches, right then left, before the same
        // run finishes; the next PLAY resets both counts.
        Run("button PLAY; frames 2; hold A; frames 80; release A; frames 20; click right; frames 175; click left; frames 1");
        Run(Finish.Replace("button PLAY; ", ""));
        Assert.Contains("Deaths: 1 | Masks changed: 2", Line(Run("show"), "StatsText"));
        Run(Finish);
        Assert.Contains("Deaths: 0 | Masks changed: 0", Line(Run("show"), "StatsText"));
    }

    [Fact]
    public async Task A_name_typed_after_COMPLETE_is_sent_and_a_blank_one_is_not()
    {
        // Trimming leaves "type" with no text, so the first name is blank and the field stays
        // open; Ada's name closes it.
        Run(Finish + "; button COMPLETE; type   ; press Return; frames 2");
        Assert.NotNull(Line(Run("show"), "NameInputField"));
        Run("button COMPLETE; type Ada; press Return; frames 2");
        Assert.Null(Line(Run("show"), "NameInputField"));
        string served = await new HttpClient().GetStringAsync(service.Url);
        // The anchored pattern allows only one entry, Ada's, so the blank name was never posted.
        Assert.Matches("^\\[\\{\"name\":\"Ada\",\"time_seconds\":[0-9.]+\\}\\]$", served);
    }

    [Fact]
    public async Task LEADERBOARD_lists_the_fastest_first_and_CREDITS_shows_the_credits()
    {
        HttpClient client = new HttpClient();
        foreach (string entry in new[] { "{\"name\":\"Bob\",\"time_seconds\":95.5}", "{\"name\":\"Cy\",\"time_seconds\":30}" })
            (await client.PostAsync(service.Url, new StringContent(entry, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        string board = Run("button LEADERBOARD; frames 2; show");
        string[] rows = board.Split('\n').Where(l => l.Contains("LeaderboardName") || l.Contains("LeaderboardTime")).Select(l => l.Split("text=")[1]).ToArray();
        // 95.5 seconds shows as 01:35, so the half second is dropped rather than rounded to 01:36;
        // Cy's 30 seconds comes first.
        Assert.Equal(new[] { "\"Cy\"", "\"00:30\"", "\"Bob\"", "\"01:35\"" }, rows);
        string credits = Run("button CREDITS; show");
        Assert.NotNull(Line(credits, "CreditsImage"));
        Assert.Null(Line(credits, "ScrollViewLeaderboard"));
    }

    [Fact]
    public void With_the_service_stopped_an_error_is_logged_and_the_menu_goes_on()
    {
        service.Dispose();
        Run("button LEADERBOARD; frames 2");
        Assert.Contains("Error: [LeaderboardManager] GET fallito", log.ToString());
        Assert.StartsWith("scene Level1 ", Run("button PLAY; frames 1; show"));
    }
}
