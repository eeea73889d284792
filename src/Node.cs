/*
 * Models one network node: its capture status, hack progress, resource income and the trail
 * indicators that link it to its neighbors. It registers with GameManager in Start, and each
 * GameTick either pays resources every TicksPerCycle ticks once the node is HACKED or counts a
 * running hack toward completion. Neighbors arrive through Reconnect, and the indicator for a pair
 * is found by searching the children of both nodes. PlayerController calls StartHack, Reveal and
 * StartProxy, and the static property block sets the shader's _Captured flag on every tick.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Node : GameBehavior
{
    /// <summary>
    /// These are looked up once for the class, so each tick passes an integer ID instead of a
    /// property name.
    /// </summary>
    private static int capturePropertyID = Shader.PropertyToID("_Captured");
    private static int glowIntensityPropertyID = Shader.PropertyToID("_glowIntensity");
    private const bool USING_TICKS = true;
    public enum Status
    {
        NEUTRAL, HACKED, SECURED
    };
    public enum SeekerVisibility
    {
        NEURTRAL, NEAR_PINGED, PINGED, OWNED
    }
    /// <summary>
    /// Endpoints for the optional line; the starting pair is read from the line in Start and reused
    /// on every tick.
    /// </summary>
    private Vector3 linePOS1 = new Vector3(0,0,0);
    private Vector3 linePOS2;
    private Vector3 startingLinePOS1 = new Vector3(0,0,0);
    private Vector3 startingLinePOS2;
    public Vector3 curPos = new Vector3(0,0,0);
    /// <summary>
    /// Pairs a neighbor with the NodeConnection that joined the two nodes.
    /// </summary>
    [System.Serializable]
    private struct Connection
    {
        public Node other;
        public NodeConnection connection;
    }

    [SerializeField]
    [Range(1, 100)]
    private int ResourcesPerCycle;
    [SerializeField] bool isPlayerRoot;

    [SerializeField] private List<Connection> connections;
    [SerializeField] private bool isWinNode;
    [SerializeField] int costToHack;
    [Header("Seconds")]
    [SerializeField] [Range(0.1f, 30f)] float SecondsPerCycle;
    [SerializeField] [Range(0.1f, 30f)] float SecondsToHack;
    [Header("Ticks")]
    [SerializeField] [Range(1, 10f)] float TicksPerCycle;
    [SerializeField] [Range(1, 10)] int TicksToHack;
    [SerializeField] bool testMe;
    float cycleProgress; 
    int cycleProgressTicks;
    bool isHackInProgress;
    float hackProgress;
    int hackProgressTicks;
    /// <summary>
    /// The number of ticks the current hack needs, set by StartHack from TicksToHack and the count
    /// of hacked neighbors.
    /// </summary>
    int realTicksToHack;
    bool isProxy;
    [SerializeField] TextMeshPro Selected;
    bool isSelected;

    Status status;
    bool visibleToPlayer;
    SeekerVisibility seekerVisibility;
    /// <summary>
    /// All nodes share this block; it works because each node sets _Captured right before applying
    /// it to its own renderer.
    /// </summary>
    private static MaterialPropertyBlock propertyBlock;
    private MeshRenderer meshRenderer;

    [SerializeField] private LineRenderer line;
    [Range(0,1)] public float test;
    public int HackCost {
        get {
            return costToHack;
        }
    }

    private void Awake() {
        meshRenderer = GetComponentInChildren<MeshRenderer>();
    }

    private void Start()
    {
        GameManager.RegisterNode(this);
        status = Status.NEUTRAL;
        cycleProgress = 0f;
        realTicksToHack = TicksToHack;
        visibleToPlayer = false;
        isHackInProgress = false;
        if (isPlayerRoot) {
            status = Status.HACKED;
        }
        // Links start hidden and appear later through RevealConnectionsAround,
        // SetHackedConnectionsGreen or SetAllConnectionsColors.
        foreach (Node node in GetConnectedNodes()) {
            ConnectionIndicator indicator = GetConnectionIndicator(node);
            if (indicator != null) {
                indicator.SetHidden();
            }
        }
        if (line != null) {
            startingLinePOS1 =line.GetPosition(0);
            startingLinePOS2 = line.GetPosition(1);
        }
    }

    public override void GameUpdate()
    {
        // Each frame, this keeps the label in step with the flag written by SetSelected.
        if (Selected != null) {
            if (isSelected) {
                Selected.gameObject.SetActive(true);
            }
            else {
                Selected.gameObject.SetActive(false);
            }
        }
    }

    public override void GameTick()
    {
        // Example: with TicksPerCycle 3, a hacked node adds ResourcesPerCycle on ticks 3, 6, 9 and
        // so on.
        if (status == Status.HACKED) {
            cycleProgressTicks += 1;
            if (cycleProgressTicks >= TicksPerCycle) {
                GameManager.GenerateResource(ResourcesPerCycle);
                cycleProgressTicks = 0;
            }
        }
        else if (isHackInProgress) {
            hackProgressTicks += 1;
            // When the hack completes, the hack counter resets, links to neighbors that are
            // already hacked turn green, and a win node triggers victory.
            if (hackProgressTicks >= realTicksToHack) {
                print(name + " has been hacked!");
                isHackInProgress = false;
                status = Status.HACKED;
                hackProgressTicks = 0;
                SetHackedConnectionsGreen();
                AkSoundEngine.PostEvent("play_player_hack_finish", gameObject);
                if (isWinNode) {
                    print("PLAYER HAS WON, HACKED WIN NODE");
                    UIResource.Victory();
                }
            }
        }
        if (propertyBlock is null)
        {
            propertyBlock = new MaterialPropertyBlock();
        }
        // Both endpoints are reset from the starting values each tick so the lerp never builds on
        // itself; test 0.5 puts the line's end at the midpoint.
        linePOS1 = startingLinePOS1;
        linePOS2 = startingLinePOS2;
        curPos = Vector3.Lerp(linePOS1, linePOS2, test);
        if (line != null) {
            line.SetPosition(1, curPos);
            
        }
        // The flag is 1 while the node is hacked and 0 for NEUTRAL or SECURED.
        propertyBlock.SetFloat(capturePropertyID, status == Status.HACKED ? 1 : 0);
        meshRenderer.SetPropertyBlock(propertyBlock);
    }

    public void SetStatus(Status s) {
        status = s;
    }

    public Status GetStatus() {
        return status;
    }

    public void SetSeekerVis(SeekerVisibility s) {
        seekerVisibility = s;
    }

    public SeekerVisibility GetSeekerVis() {
        return seekerVisibility;
    }

    public bool IsPlayerRoot() {
        return isPlayerRoot;
    }

    public bool IsWinNode() {
        return isWinNode;
    }

    public int GetCostToHack() {
        return costToHack;
    }

    public bool IsProxy() {
        return isProxy;
    }

    public void disableProxy() {
        isProxy = false;
    }

    public bool IsRevealed() {
        return isRevealed;
    }

    /// <summary>
    /// The float cast avoids integer division, so 2 of 4 ticks returns 0.5; a hacked node always
    /// reports 1.
    /// </summary>
    public float PercentHacked() {
        if (status != Status.HACKED) {
            return (float)hackProgressTicks/realTicksToHack;
        }
        return 1;
    }

    /// <summary>
    /// This changes each neighbor's visibility, not this node's own.
    /// </summary>
    public void ApplySeekerVisStatusToConnections(SeekerVisibility vis) {
        List<Node> connectedNodes = GetConnectedNodes();
        foreach (Node node in connectedNodes) {
            node.SetSeekerVis(vis);
        }
    }
    
    /// <summary>
    /// Builds a new list on each call, so callers can change it without touching connections.
    /// </summary>
    public List<Node> GetConnectedNodes() {
        List<Node> connectedNodes = new List<Node>(connections.Count);
        foreach (Connection connection in connections) {
            connectedNodes.Add(connection.other);
        }
        return connectedNodes;
    }

    private bool isRevealed;
    /// <summary>
    /// ClickToFocus and SetAllConnectionsColors both check this flag.
    /// </summary>
    public void Reveal() {
        isRevealed = true;
        
        AkSoundEngine.PostEvent("play_node_ping_reveal", gameObject);
        print(name + " has been revealed!");
    }

    /// <summary>
    /// This shows only the links; PlayerController's ping reveals the neighbor nodes separately.
    /// </summary>
    public void RevealConnectionsAround() {
        List<Node> adjacentNodes = GetConnectedNodes();
        print("RevealConnectionsAround found " + adjacentNodes.Count + " adjacents");
        foreach (Node node in adjacentNodes) {
            ConnectionIndicator indicator = GetConnectionIndicator(node);

            if (indicator != null) {
                print("found connection " + indicator.gameObject.name);
                indicator.SetVisible();
            }
        }
    }

    public void SetHackedConnectionsGreen() {
        foreach (Node node in GetConnectedNodes()) {
            if (node.status == Status.HACKED) {
                ConnectionIndicator indicator = GetConnectionIndicator(node);
                if (indicator != null) {
                    indicator.SetVisible();
                    indicator.SetToHacked();
                }
            }
        }
    }

    /// <summary>
    /// Only SECURED nodes are refused; any other status starts or restarts the hack and marks links
    /// to hacked neighbors as hacking.
    /// </summary>
    public bool StartHack() {
        if (status == Status.SECURED) {
            return false;
        }
        List<Node> connectedNodes = GetConnectedNodes();
        // Starting at -1 means n hacked neighbors cut n - 1 ticks; TicksToHack 5 with three hacked
        // neighbors needs 3 ticks, and with none it needs 6.
        int hackedConnections = -1;
        for (int i = 0; i < connectedNodes.Count; i++) {
            if (connectedNodes[i].GetStatus() == Status.HACKED) {
                hackedConnections += 1;
                ConnectionIndicator indicator = GetConnectionIndicator(connectedNodes[i]);
                if(indicator != null) {
                    indicator.SetToHacking();
                }
            }
        }
        realTicksToHack = TicksToHack - hackedConnections;
        // A hack always takes at least one tick.
        if (realTicksToHack <= 0) {
            realTicksToHack = 1;
        }
        isHackInProgress = true;
        
        AkSoundEngine.PostEvent("play_player_hack_initiate", gameObject);
        AkSoundEngine.PostEvent("play_player_hack_pc_loop", gameObject);
        return true;
    }

    /// <summary>
    /// Colors only links where both ends are revealed, ranking hacking over hacked over normal, and
    /// makes each of those links visible.
    /// </summary>
    public void SetAllConnectionsColors() {
        if (!isRevealed) {
            return;
        }
        foreach (Node node in GetConnectedNodes()) {
            if (!node.isRevealed) {
                continue;
            }
            ConnectionIndicator indicator = GetConnectionIndicator(node);
            if (indicator != null) {
                // Because && binds tighter than ||, either end hacking toward a hacked partner
                // counts as hacking.
                if (isHackInProgress && node.status == Status.HACKED || node.isHackInProgress && status == Status.HACKED) {
                    indicator.SetToHacking();
                }
                else if (status == Status.HACKED && node.status == Status.HACKED) {
                    indicator.SetToHacked();
                }
                else {
                    indicator.SetToNormal();
                }
                indicator.SetVisible();
            }
            
        }
    }
    /// <summary>
    /// Cancels any running hack and clears its progress before locking the node as SECURED, so
    /// StartHack refuses the node afterwards.
    /// </summary>
    public void SetSecured() {
        if (isHackInProgress) {
            isHackInProgress = false;
            hackProgressTicks = 0;
        }
        SetStatus(Status.SECURED);
        SetSeekerVis(SeekerVisibility.OWNED);
        SetAllConnectionsColors();
    }

    public void StartProxy() {
        isProxy = true;
        AkSoundEngine.PostEvent("play_player_proxy_initiate", gameObject);
    }

    /// <summary>
    /// Searches this node's child indicators first, then the neighbor's, and returns the first one
    /// that joins the pair in either order, or null if none does.
    /// </summary>
    public ConnectionIndicator GetConnectionIndicator(Node other) {
        print("is this root? " + isPlayerRoot);
        ConnectionIndicator[] indicators = gameObject.GetComponentsInChildren<ConnectionIndicator>();
        print("GetConnectionIndicator found own? " + indicators.Length);
        foreach (ConnectionIndicator meToIndicator in indicators) {
            if (meToIndicator != null && meToIndicator.ConnectsTheseNode(this, other)) {
                print("Found connection!!!");
                return meToIndicator;
            }
        }

        indicators = other.gameObject.GetComponentsInChildren<ConnectionIndicator>();
        print("GetConnectionIndicator found other? " + indicators.Length);
        foreach (ConnectionIndicator otherToIndicator in indicators) {
            if (otherToIndicator != null && otherToIndicator.ConnectsTheseNode(this, other)) {
                print("Found connection!!!");
                return otherToIndicator;
            }
        }
        

        print("DID NOT FIND CONNECTION");
        return null;
    }

    /// <summary>
    /// This property can only be written; GameUpdate reads the flag to show or hide the Selected
    /// label.
    /// </summary>
    public bool SetSelected {
        set {
            isSelected = value;
        }
    }
    /// <summary>
    /// A neighbor that is already listed is skipped, so a second call for the same pair adds
    /// nothing.
    /// </summary>
    public void Reconnect(Node other, NodeConnection connection)
    {
        foreach (Connection pair in connections) {
            if (other == pair.other) {
                return;
            }
        }
        connections.Add(new Connection {other = other, connection = connection});
    }
}
