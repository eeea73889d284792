/*
 * Each test loads the level afresh, drives it with scripted input lines (frame waits, keys, typed
 * commands, mouse moves and clicks) and then asserts on the scene objects, the game state and the
 * console log. The helpers below find a named object's component, and link indicators are looked
 * up as the link name plus " signal". Several tests begin with "wait 61", which leaves 5 resources
 * on hand for the first command.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of shared/jobs.md, through the example's level.
/// </summary>
public class JobTests : LevelTest
{
    /// <summary>
    /// Reads the text of the named object's TMP_Text component.
    /// </summary>
    static string Text(string name) => Find<TMP_Text>(name).text;
    static GameManager Game => Find<GameManager>("Game");
    /// <summary>
    /// Takes a link name such as "Root-PC" and returns the trail on that link's indicator object.
    /// </summary>
    static TrailRenderer Trail(string link) => Find<TrailRenderer>(link + " signal");

    [Fact]
    public void J1_GameLoopEarnsEachTickAndTheHudShowsIt()
    {
        Play("wait 1");
        Assert.Equal("Resources: 0", Text("Resources"));
        Assert.Contains("Hack (PC): 15\nHack (DB): 30\nPing: 5\nProxy: 10", Text("Costs"));
        // After 125 more frames the HUD is expected to read 10, so the count is checked on the HUD
        // label rather than through GameManager.
        Play("wait 125");
        Assert.Equal("Resources: 10", Text("Resources"));
    }

    [Fact]
    public void J2_SpacePausesAndEscapeQuitsUnlessTheFieldHasFocus()
    {
        Play("key Space", "wait 130");
        Assert.True(Game.isPaused);
        Assert.Equal(0, GameManager.GetResourceCount());
        // Trace: Space unpauses, Return focuses the command field, then Space and Escape go to the
        // field, so the game stays running and does not quit.
        Play("key Space", "key Return", "key Space", "key Escape");
        Assert.False(Game.isPaused);
        Assert.False(Player.quit);
        // Return takes focus away from the field, so this Escape is expected to quit.
        Play("key Return", "key Escape");
        Assert.True(Player.quit);
    }

    [Fact]
    public void J3_TheCommandFieldSuggestsCyclesAndRunsTheSuggestion()
    {
        Play("wait 61", "key Return", "type su");
        Assert.Equal("su ping", Find<UnityEngine.UI.Text>("Suggestion").text);
        // Tab moves on to the next match, so the field now suggests the second command.
        Play("key Tab");
        Assert.Equal("sudo ping", Find<UnityEngine.UI.Text>("Suggestion").text);
        Play("key Return");
        Assert.True(NodeNamed("Relay").IsRevealed());
    }

    [Fact]
    public void J4_PingSpendsAndRevealsTheNeighboursAndTheirLinks()
    {
        Play("wait 61");
        Assert.False(Find<MeshRenderer>("Root-Relay signal").enabled);
        Command("su ping");
        // The 5 resources held after 61 frames pay the ping cost of 5 shown in the Costs panel,
        // leaving 0.
        Assert.Equal(0, GameManager.GetResourceCount());
        Assert.True(NodeNamed("Relay").IsRevealed() && NodeNamed("PC").IsRevealed());
        Assert.False(NodeNamed("DB").IsRevealed());
        Assert.True(Find<MeshRenderer>("Root-Relay signal").enabled && Trail("Root-PC").enabled);
    }

    [Fact]
    public void J5_HackingTakesTicksTurnsLinksGreenAndTheWinNodeWins()
    {
        // Hides the seeker so that its random walk cannot secure or interrupt the nodes this test
        // hacks.
        HoldSeeker();
        Play("wait 61");
        Command("su ping");
        Click("Relay");
        Play("wait 120");
        Command("su hack");
        // While the hack is running, the link trail is expected to start blue.
        Assert.Equal(Color.blue, Trail("Root-Relay").startColor);
        Play("wait 120");
        // After 120 frames the hack has not finished yet; 60 more frames complete it.
        Assert.Equal(Node.Status.NEUTRAL, NodeNamed("Relay").GetStatus());
        Play("wait 60");
        Assert.Equal(Node.Status.HACKED, NodeNamed("Relay").GetStatus());
        Assert.Equal(Color.green, Trail("Root-Relay").endColor);
        Command("su ping");
        Click("DB");
        Play("wait 180");
        Command("su hack");
        Play("wait 300");
        Assert.NotNull(GameObject.Find("Victory"));
        Assert.True(Game.isPaused);
    }

    [Fact]
    public void J6_TheSeekerPassesAProxyAndDropsItWhenItLeaves()
    {
        Play("wait 61");
        Command("su ping");
        Click("Relay");
        Play("wait 120");
        Command("su hack");
        Play("wait 300");
        // Relay was hacked first because a proxy is placed on the selected hacked node.
        Command("su proxy");
        Assert.True(NodeNamed("Relay").IsProxy());
        // After 200 frames the seeker is expected to stand on Relay, and the proxy keeps Relay
        // HACKED.
        Play("wait 200");
        Assert.Equal(NodeNamed("Relay").transform.position, GameObject.Find("Seeker").transform.position);
        Assert.Equal(Node.Status.HACKED, NodeNamed("Relay").GetStatus());
        // Once the seeker has moved on, the proxy is expected to be gone.
        Play("wait 900");
        Assert.False(NodeNamed("Relay").IsProxy());
    }

    [Fact]
    public void J7_CutSpendsWhileTheSelectedNodeIsHackedAndTheGameRuns()
    {
        // After 125 frames 10 resources are held; a Cut spends 5 of them.
        Play("wait 125");
        PlayerController.Cut();
        Assert.Equal(5, GameManager.GetResourceCount());
        // Pauses the game, so this second Cut must leave the count at 5.
        Play("key Space");
        PlayerController.Cut();
        Assert.Equal(5, GameManager.GetResourceCount());
    }

    [Fact]
    public void J8_TheSeekerPingsMovesSecuresAndEndsTheGameOnTheRoot()
    {
        // No HoldSeeker here: the test depends on the seeker's own pings, moves and securing.
        Play("wait 305");
        Assert.Equal(Node.SeekerVisibility.OWNED, NodeNamed("Router").GetSeekerVis());
        Assert.Equal(Node.SeekerVisibility.PINGED, NodeNamed("DB").GetSeekerVis());
        Assert.Equal(Node.SeekerVisibility.NEAR_PINGED, NodeNamed("Root").GetSeekerVis());
        Assert.Equal(Node.Status.SECURED, NodeNamed("Router").GetStatus());
        // The seeker is given 3600 more frames to reach and secure Root, which shows Defeat and
        // pauses the game.
        Play("wait 3600");
        Assert.Equal(Node.Status.SECURED, NodeNamed("Root").GetStatus());
        Assert.NotNull(GameObject.Find("Defeat"));
        Assert.True(Game.isPaused);
    }

    [Fact]
    public void J9_TheCameraPansZoomsRecentresAndFocusesAClickedNode()
    {
        var rig = GameObject.Find("Camera rig").transform;
        var lens = Find<CinemachineVirtualCamera>("Camera rig");
        // Holding D for 60 frames moves the rig 50 units, so one frame of panning is 50/60 units.
        Play("hold D 60");
        Assert.Equal(50, rig.position.x, 1);
        // W is pressed while the command field has focus, so the rig's y position must stay 0.
        Play("key Return", "hold W 30", "key Return");
        Assert.Equal(0, rig.position.y, 1);
        Play("mouse 0 384", "wait 5", "mouse 500 300", "down 1", "mouse 520 300", "up 1");
        // The expected x works out to 50 - 5 + 8.33, about 53.33, compared to one decimal place.
        Assert.Equal(50 - 6 * 50f / 60 + 10 * 50f / 60, rig.position.x, 1);
        // One scroll step down is expected to settle the field of view at 75 within 60 frames.
        Play("scroll -1", "wait 60");
        Assert.Equal(75, lens.m_Lens.FieldOfView, 0);
        // R recentres the rig to x -12 and restores a field of view of 70.
        Play("key R", "wait 60");
        Assert.Equal(-12, rig.position.x, 1);
        Assert.Equal(70, lens.m_Lens.FieldOfView, 0);
        // PC must be revealed before it can be clicked; the click then moves the rig onto PC and
        // narrows the view to 55.
        Command("su ping");
        Click("PC");
        Play("wait 60");
        Assert.Equal(NodeNamed("PC").transform.position, rig.position);
        Assert.Equal(55, lens.m_Lens.FieldOfView, 0);
        Assert.Same(NodeNamed("PC"), PlayerController.GetSelectedNode());
        Assert.NotNull(GameObject.Find("PC selected"));
    }

    [Fact]
    public void J10_IndicatorsShuttleBetweenTheirNodesAndTheSpawnerCopiesOne()
    {
        Play("wait 1");
        // The clone made by the spawner is expected at (-12, -10) after the first frame.
        Assert.Equal(new Vector3(-12, -10), GameObject.Find("Root-PC signal(Clone)").transform.position);
        var signal = GameObject.Find("Root-PC signal").transform;
        bool reachedPC = false, cameBack = false;
        // Both flags latch through |=; cameBack can only be set once PC has been reached, so the
        // pair proves a full round trip within 100 frames.
        for (var frame = 0; frame < 100; frame++) {
            Play("wait 1");
            reachedPC |= signal.position.Equals(NodeNamed("PC").transform.position);
            cameBack |= reachedPC && signal.position.Equals(NodeNamed("Root").transform.position);
        }
        Assert.True(reachedPC && cameBack);
    }

    [Fact]
    public void J11_HoverTurnsANodeYellowUntilTheMouseLeaves()
    {
        Play("wait 1");
        // Clicking moves the mouse onto DB first, so DB is hovered when its colour is read.
        Click("DB");
        Assert.Equal(Color.yellow, Find<MeshRenderer>("DB").material.color);
        // The screen centre is the mouse position set before each test, and it is off DB, so the
        // colour returns to blue.
        Play("mouse 512 384");
        Assert.Equal(Color.blue, Find<MeshRenderer>("DB").material.color);
    }

    [Fact]
    public void J12_EachTickPlacesTheLineEndAndMarksHackedRenderers()
    {
        Play("wait 61");
        // After one tick, Root's line is expected to end at (-12, 0), and only Root is marked with
        // _Captured 1.
        Assert.Equal(new Vector3(-12, 0), Find<LineRenderer>("Root").GetPosition(1));
        Assert.Equal(1, Find<MeshRenderer>("Root").properties["_Captured"]);
        Assert.Equal(0, Find<MeshRenderer>("Relay").properties["_Captured"]);
    }

    [Fact]
    public void J13_EachLinkJoinsItsNodesOnce()
    {
        // A link that has only nodeA set must join nothing.
        SetField(new GameObject("Root-(unassigned)").AddComponent<NodeConnection>(), "nodeA", NodeNamed("Root"));
        Play("wait 1");
        // Running Start a second time must not add Root and Relay to each other again, so each
        // list below holds every neighbour exactly once.
        Call(Find<NodeConnection>("Root-Relay"), "Start");
        Assert.Equal(new[] { NodeNamed("Relay"), NodeNamed("PC") }, NodeNamed("Root").GetConnectedNodes());
        Assert.Equal(new[] { NodeNamed("Relay"), NodeNamed("PC"), NodeNamed("DB") }, NodeNamed("Router").GetConnectedNodes());
    }

    [Fact]
    public void J14_TheDontDestroyObjectSurvivesALoad()
    {
        var keeper = GameObject.Find("Keeper");
        var root = GameObject.Find("Root");
        // Reloading must keep the same Keeper object but build a new Root.
        Program.Load();
        Assert.Same(keeper, GameObject.Find("Keeper"));
        Assert.NotSame(root, GameObject.Find("Root"));
    }

    [Fact]
    public void J15_TheReadmeInspectorDrawsSectionsAndOpensLinks()
    {
        // The inspector's draw calls are checked in the log; each range is a vertical span
        // followed by what is drawn there.
        Play("inspect");
        Assert.Contains("picture 128x128", log.ToString());
        Assert.Contains("138-158 Goal\n158-178 Hack the database", log.ToString());
        Assert.Contains("228-248 [More help]", log.ToString());
        Assert.Contains("load window layout", log.ToString());
        log.GetStringBuilder().Clear();
        // The y value 238 falls inside the 228-248 span of the help link, so this click opens the
        // link and does not load the window layout again.
        Play("inspect 10 238");
        Assert.Contains("[browser] open https://example.org/help", log.ToString());
        Assert.DoesNotContain("load window layout", log.ToString());
    }
}
