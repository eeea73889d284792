/*
 * Checks the lower-level rules behind the jobs: refused actions, hack duration, the seeker's move
 * weighting, securing during a hack, suggestion cycling, zoom limits, pausing and edit-mode
 * loading. Some tests set private fields and call private methods by reflection so that a single
 * rule can be tested on its own. The seeker test runs 300 random choices and asserts ranges, not
 * exact counts.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests : LevelTest
{
    [Fact]
    public void RefusedActionsSoundAnErrorAndSpendNothing()
    {
        HoldSeeker();
        Play("wait 1");
        // With 0 resources the ping is refused and nothing is revealed.
        Command("su ping");
        Assert.Equal(0, GameManager.GetResourceCount());
        Assert.False(NodeNamed("Relay").IsRevealed());
        Play("wait 180");
        Command("su hack");
        Command("su proxy");
        Assert.Equal(15, GameManager.GetResourceCount());
        // Trace: 15 resources pay for this ping, leaving 10; the ping and proxy after it are
        // refused and spend nothing.
        Command("su ping");
        Click("PC");
        Command("su ping");
        Command("su proxy");
        Assert.Equal(10, GameManager.GetResourceCount());
        // Splitting on the sound name gives one more piece than there are matches, so 5 refusals
        // are counted: ping, hack, proxy, ping and proxy.
        Assert.Equal(5, log.ToString().Split("play_player_action_error").Length - 1);
    }

    [Fact]
    public void HackTicksDropPerHackedNeighbourPastTheFirstAndNeverBelowOne()
    {
        Play("wait 1");
        NodeNamed("Relay").StartHack();
        // Relay is expected to take 3 ticks to hack.
        Assert.Equal(3, Field(NodeNamed("Relay"), "realTicksToHack"));
        var router = NodeNamed("Router");
        router.SetStatus(Node.Status.NEUTRAL);
        foreach (var name in new[] { "Relay", "PC", "DB" }) {
            NodeNamed(name).SetStatus(Node.Status.HACKED);
        }
        // With three hacked neighbours, Router's hack is expected to take 2 ticks.
        router.StartHack();
        Assert.Equal(2, Field(router, "realTicksToHack"));
        // Forcing the base to 1 checks the floor: the neighbour discount cannot push the count
        // below 1.
        SetField(router, "TicksToHack", 1);
        router.StartHack();
        Assert.Equal(1, Field(router, "realTicksToHack"));
    }

    [Fact]
    public void TheSeekerWeighsMovesTheOtherWayOnAProxy()
    {
        var seeker = Find<SeekerAI>("Seeker");
        HoldSeeker();
        Play("wait 1");
        Node relay = NodeNamed("Relay"), root = NodeNamed("Root"), router = NodeNamed("Router");
        Dictionary<Node, int> Choose(bool proxy)
        {
            // Root, Router and DB are the seeker's only choices, and Router is set as the node it
            // came from.
            var picks = new Dictionary<Node, int> { [root] = 0, [router] = 0, [NodeNamed("DB")] = 0 };
            for (var i = 0; i < 300; i++) {
                if (proxy) {
                    // The proxy is placed again before each move because one move is expected to
                    // clear it, as the final assert shows.
                    relay.StartProxy();
                }
                SetField(seeker, "currentNode", relay);
                SetField(seeker, "previousNode", router);
                SetField(seeker, "availableNodes", picks.Keys.ToList());
                Call(seeker, "ChooseMove");
                picks[(Node)Field(seeker, "currentNode")]++;
            }
            return picks;
        }
        var plain = Choose(false);
        var proxied = Choose(true);
        // Without a proxy, Root wins about two-thirds of the picks and Router, the previous node,
        // is rare; a proxy reverses that preference.
        Assert.InRange(plain[root], 170, 230);
        Assert.InRange(plain[router], 10, 40);
        Assert.InRange(proxied[root], 5, 35);
        Assert.InRange(proxied[router], 120, 170);
        Assert.False(relay.IsProxy());
    }

    [Fact]
    public void SecuringCancelsARunningHack()
    {
        HoldSeeker();
        Play("wait 1");
        var relay = NodeNamed("Relay");
        relay.StartHack();
        relay.SetSecured();
        // 300 frames are more than enough for a hack to finish, so a SECURED status proves that
        // the hack was cancelled.
        Play("wait 300");
        Assert.Equal(Node.Status.SECURED, relay.GetStatus());
    }

    [Fact]
    public void TabWrapsOverTheMatchesAndTextWithNoMatchRunsNothing()
    {
        var suggestion = Find<UnityEngine.UI.Text>("Suggestion");
        // Tab after the last match wraps back to the first, so the suggestion goes from proxy to
        // ping.
        Play("wait 61", "key Return", "type su p", "key Tab");
        Assert.Equal("su proxy", suggestion.text);
        Play("key Tab");
        Assert.Equal("su ping", suggestion.text);
        // "su px" matches no command, so Return must run nothing and the 5 resources stay.
        Play("type x", "key Return");
        Assert.DoesNotContain("Trigged", log.ToString());
        Assert.Equal(5, GameManager.GetResourceCount());
    }

    [Fact]
    public void ZoomStaysWithinItsBoundsAndInvertZoomFlipsIt()
    {
        var lens = Find<CinemachineVirtualCamera>("Camera rig");
        // Ten scroll steps in overshoot the limit, and the field of view settles at 40; thirty
        // steps out stop at 140.
        for (var i = 0; i < 10; i++) {
            Play("scroll 1");
        }
        Play("wait 120");
        Assert.Equal(40, lens.m_Lens.FieldOfView, 0);
        for (var i = 0; i < 30; i++) {
            Play("scroll -1");
        }
        Play("wait 120");
        Assert.Equal(140, lens.m_Lens.FieldOfView, 0);
        // With invertZoom set, scroll -1 narrows the view by 5 instead of widening it.
        SetField(Find<CameraSystem>("Camera rig"), "invertZoom", true);
        Play("scroll -1", "wait 120");
        Assert.Equal(135, lens.m_Lens.FieldOfView, 0);
    }

    [Fact]
    public void APausedGameNeitherTicksNorLetsThePlayerAct()
    {
        // Pausing after the first tick holds resources at 5 through 300 frames and refuses the
        // ping.
        Play("wait 61", "key Space", "wait 300");
        Assert.Equal(5, GameManager.GetResourceCount());
        Command("su ping");
        Assert.Equal(5, GameManager.GetResourceCount());
        Assert.False(NodeNamed("Relay").IsRevealed());
    }

    [Fact]
    public void InEditModeALinkJoinsItsNodesButNotTheGameLoop()
    {
        Play("wait 1");
        // Keeps the game loop's link collection from the play-mode load so it can be checked after
        // an edit-mode load.
        var loop = Field(Find<GameManager>("Game"), "connections");
        Application.isPlaying = false;
        Program.Load();
        Play("wait 1");
        Assert.Equal(new[] { NodeNamed("Relay"), NodeNamed("PC") }, NodeNamed("Root").GetConnectedNodes());
        // The kept collection is still expected to hold 6 entries, so the links loaded in edit
        // mode added none to it.
        Assert.Equal(6, ((GameBehaviorCollection)loop).Count());
    }
}
