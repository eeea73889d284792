using UnityEngine;

/// <summary>
/// Runs in edit mode too, so node neighbour lists are filled in the editor.
/// </summary>
[ExecuteInEditMode]
public class NodeConnection : GameBehavior
{
    [SerializeField] private Node nodeA;
    [SerializeField] private Node nodeB;
    
    private void Start()
    {
        // Only registered with the game loop during play.
        if (Application.isPlaying) {
            GameManager.RegisterConnection(this);
        }
        // A half-assigned connection joins nothing, so no node gets a null neighbour.
        if (nodeA != null && nodeB != null) {
            nodeA.Reconnect(nodeB, this);
            nodeB.Reconnect(nodeA, this);
        }
    }

    public override void GameUpdate()
    {
        return;
    }
    public override void GameTick()
    {
        return;
    }
}
