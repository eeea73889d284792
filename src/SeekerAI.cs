using System.Collections.Generic;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Seeker cycle: travel to a node, wait ticksBetweenActions ticks, ping, wait again, then pick a
/// weighted next node and travel.
/// </summary>
public class SeekerAI : GameBehavior
{
    private List<Node> availableNodes = new List<Node>();

    private Node previousNode;
    private Node currentNode;

    // Weights for choosing a move to make next
    private const int lowWeight = 1;
    private const int normalWeight = 3;
    private const int highWeight = 8;

    // Editor properties
    [SerializeField]
    private Node startingNode;
    [SerializeField]
    private float moveSpeed;

    [Header("Seconds")]
    [SerializeField]
    [Range(0.1f, 30f)]
    private float secondsBetweenActions;

    [Header("Ticks")]
    [SerializeField]
    [Range(1, 20)]
    private int ticksBetweenActions = 5;

    // Timing Vars
    private float secondsSinceAction;
    private int numTicksSinceAction;

    private bool hasPinged;
    private bool isMoving;
    /// <summary>
    /// Always true; secondsBetweenActions and secondsSinceAction are never read.
    /// </summary>
    private const bool USING_TICKS = true;

    void Start() 
    {
        GameManager.RegisterSeeker(this);
        numTicksSinceAction = 0;
        secondsSinceAction = 0;
        hasPinged = false;
        // Starts as moving so the first GameUpdate snaps onto startingNode and secures it before
        // any ping.
        isMoving = true;
        currentNode = startingNode;
        // Equal at start, so the first choice has no real backtrack target.
        previousNode = currentNode;
        transform.position = currentNode.transform.position;
    }

    public override void GameUpdate() 
    {
        if (isMoving) 
        {
            Move();
        }
    }

    public override void GameTick() 
    {
        if (!isMoving)
        {
            // Ticks only count while stationary, so travel time never shortens the wait.
            numTicksSinceAction++;
            if (numTicksSinceAction >= ticksBetweenActions)
            {
                // Alternates phases: one interval ends in a ping, the next in a move, so each node
                // costs two intervals.
                if (!hasPinged)
                {
                    Ping();
                    hasPinged = true;
                } 
                else
                {
                    ChooseMove();
                    hasPinged = false;
                    isMoving = true;
                }
                numTicksSinceAction = 0;
            }
        }
    }

    // Cause all connected nodes to ping, and track which ones were affected
    void Ping()
    {
        print("Seeker Pinging");
        availableNodes.Clear();

        // Replaces the list wholesale; ChooseMove only picks from nodes gathered by this ping.
        availableNodes = new List<Node>(currentNode.GetConnectedNodes());
        
        print("number of available nodes: " + availableNodes.Count);

        foreach (Node node in availableNodes)
        {
            // Neighbours' connections are marked first so the current node's own PINGED status
            // overrides them where they overlap.
            node.ApplySeekerVisStatusToConnections(Node.SeekerVisibility.NEAR_PINGED);
        }
        currentNode.ApplySeekerVisStatusToConnections(Node.SeekerVisibility.PINGED);
        currentNode.SetSeekerVis(Node.SeekerVisibility.OWNED);
        currentNode.SetSeekerVis(Node.SeekerVisibility.OWNED);
    }

    // We should only call this if there are available nodes
    void ChooseMove()
    {
        // Default weights to available nodes
        int hackedWeight = highWeight;
        // Example without proxy: one hacked, one plain, one previous node gives weights 8, 3, 1,
        // so the hacked node wins 8 times in 12.
        int defaultWeight = normalWeight;
        int backtrackWeight = lowWeight;

        // Override weights if we are a proxy
        if (currentNode.IsProxy())
        {
            // A proxy flips the preference: hacked nodes become unlikely and backtracking becomes
            // likely.
            hackedWeight = lowWeight;
            defaultWeight = highWeight;
            backtrackWeight = highWeight;
        }

        // Store weight for each node / index based on default + override
        List<int> nodeWeights = new List<int>(availableNodes.Count);
        for (int i = 0; i < availableNodes.Count; i++)
        {
            nodeWeights.Add(defaultWeight);

            if (availableNodes[i].GetStatus() == Node.Status.HACKED)
            {
                nodeWeights[i] = hackedWeight;
            }

            // Checked after the hacked rule, so a hacked previous node gets the backtrack weight.
            if (availableNodes[i] == previousNode)
            {
                nodeWeights[i] = backtrackWeight;
            }

        }

        // Get sum of weights
        int sumOfWeights = 0;
        for (int i = 0; i < nodeWeights.Count; i++) { sumOfWeights += nodeWeights[i]; }

        // Generate random number between [0, sumOfWeights)
        int indexToReturn = -1;
        // Upper bound is exclusive; with no available nodes the sum is 0, nothing is chosen and
        // the error path returns.
        int weight = Random.Range(0, sumOfWeights);
        int sum = 0;

        // Identify node based on random for choosing 
        for (int i = 0; i < nodeWeights.Count; i++)
        {
            if (nodeWeights[i] != 0)
            {
                sum += nodeWeights[i];
                // Strictly greater, so a roll of 0 lands on the first non-zero weight.
                if (sum > weight)
                {
                    indexToReturn = i;
                    break;
                }
            }
        }

        // Get a return index
        if (indexToReturn == -1) {
            print("ERROR choosing seeker move target");
            // On failure the seeker stays put, but GameTick still sets isMoving, so Move simply
            // re-arrives at the same node.
            return;
        }

        // The proxy is dropped only when leaving, so it protects the node only while the seeker
        // sits on it.
        currentNode.disableProxy();
        previousNode = currentNode;
        currentNode = availableNodes[indexToReturn];
        availableNodes.Clear();
    }

    // Move the seeker towards the desired target, secure if possible
    void Move()
    {
        transform.position = Vector3.MoveTowards(transform.position, currentNode.transform.position, moveSpeed * Time.deltaTime);

        // Detect when the seeker has reached their destination
        if (Vector3.Distance(transform.position, currentNode.transform.position) < .001f)
        {
            isMoving = false;
            // A proxy node is passed through without being secured.
            if (!currentNode.IsProxy())
            {
                if (currentNode.GetStatus() == Node.Status.HACKED)
                {
                    print("Seeker has secured previously hacked node " + currentNode.gameObject.name);
                }
                currentNode.SetSecured();
            }

            // Trigger defeat if the player's root node was reached
            if (currentNode.IsPlayerRoot())
            {
                print("PLAYER HAS LOST, ROOT NODE COMPROMISE");
                UIResource.Defeat();
            }
        }
    }
}
