/*
 * Turns player commands into actions on the selected node through static methods that forward to
 * the single registered instance. OnEnable sets that instance, so the last controller enabled is
 * the one used, and Start selects the node tagged RootNode. Each action checks pause, selection
 * and node status, then asks GameManager.Spend for its cost, and failures play the error sound
 * through HitError.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] [Range(1, 100)] private int costToPing;
    [SerializeField] [Range(1, 100)] private int costToProxy;
    [SerializeField] [Range(1, 100)] private int costToCut;

    public int ProxyCost {
        get {
            return costToProxy;
        }
    }

    public int PingCost {
        get {
            return costToPing;
        }
    }

    private static PlayerController instance;
    public static PlayerController Instance {get {return instance;}}
    Node selectedNode;
    bool isPaused;

    public static void Ping() {
        print("ping in player controller");
        instance.PingInternal();
    }
    public static void Hack() {
        instance.HackInternal();
    }
    public static void Proxy() {
        instance.ProxyInternal();
    }
    public static void Cut() {
        instance.CutInternal();
    }

    /// <summary>
    /// The old node's flag is cleared before the new one is set, so only one node shows the
    /// Selected label.
    /// </summary>
    public static void SetSelectedNode(Node node) {
        if (instance.selectedNode != null) {
            instance.selectedNode.SetSelected = false;
        }
        instance.selectedNode = node;
        print("Set selected node to " + node.name);
        instance.selectedNode.SetSelected = true;
    }

    public static Node GetSelectedNode() {
        return instance.selectedNode;
    }

    public static void SetPausedState(bool pause) {
        instance.isPaused = pause;
    }
    
    private void OnEnable() {
        instance = this;
    }

    private void Start() {
        selectedNode = null;
        SetSelectedNode(GameObject.FindGameObjectWithTag("RootNode").GetComponent<Node>());
        return;
    }

    private void Update() {
        return;
    }

    private void PingInternal() {
        print("ping internal");
        // Ping needs a hacked node; it shows the links around that node and reveals each neighbor.
        if (isPaused || selectedNode == null || selectedNode.GetStatus() != Node.Status.HACKED) {
            print("Could not ping! pause:" + isPaused + ", selectedNode null?" + (selectedNode == null) + ", is hacked?" + (selectedNode.GetStatus() != Node.Status.HACKED));
            HitError();
            return;
        }
        print("can ping, check cost");
        // Spend decides whether the cost can be paid; when it returns false, nothing is revealed
        // and the error sound plays.
        if (GameManager.Spend(costToPing)) {
            AkSoundEngine.PostEvent("play_player_ping_initiate", gameObject);
            selectedNode.RevealConnectionsAround();
            foreach (Node node in selectedNode.GetConnectedNodes()) {
                node.Reveal();
            }
        }
        else {
            HitError();
            print("cannot afford ping");
        }
    }

    private void HackInternal() {
        // Only NEUTRAL nodes can be hacked, so StartHack's refusal of SECURED nodes never applies
        // here, and the cost is paid before the hack starts.
        if (isPaused || selectedNode == null || selectedNode.GetStatus() != Node.Status.NEUTRAL) {
            HitError();
            return;
        }
        if (GameManager.Spend(selectedNode.GetCostToHack())) {
            selectedNode.StartHack();
        }
        else {
            HitError();
        }
    }

    private void ProxyInternal() {
        // The player's root node cannot become a proxy.
        if (isPaused || selectedNode == null || selectedNode.GetStatus() != Node.Status.HACKED || selectedNode.IsPlayerRoot()) {
            HitError();
            return;
        }
        if (GameManager.Spend(costToProxy)) {
            selectedNode.StartProxy();
        }
        else {
            HitError();
        }
    }

    private void CutInternal() {
        // This returns without playing the error sound when the preconditions fail.
        if (isPaused || selectedNode == null || selectedNode.GetStatus() != Node.Status.HACKED) {
            return;
        }
        GameManager.Spend(costToCut);   
    }

    private void HitError() {
        AkSoundEngine.PostEvent("play_player_action_error", gameObject);
    }
}
