/*
 * Runs the game loop for registered nodes, connections and seekers and holds a shared resource
 * count, reached through static methods on one stored instance. Each unpaused frame calls
 * GameUpdate on the three collections, then GameTick once enough time has built up. Space and
 * Escape are ignored while the text field has focus.
 */
using UnityEngine;
using TMPro;

public class GameManager : MonoBehaviour
{
    int hackerResource;
    /// <summary>
    /// Set in OnEnable; every static method reads it, so they need an enabled GameManager first.
    /// </summary>
    private static GameManager instance;

    [SerializeField, Range(0.1f, 30f)]
    float secondsPerTick;

    float tickProgress;

    GameBehaviorCollection nodes = new GameBehaviorCollection(), connections = new GameBehaviorCollection(), seekers = new GameBehaviorCollection();
    public bool isPaused;
    TextInput textInput;

    public static void GenerateResource(int amount)
    {
        instance.hackerResource += amount;
    }

    public static int GetResourceCount()
    {
        return instance.hackerResource;
    }

    public static bool Spend(int amount)
    {
        // A failed spend leaves the balance unchanged: with 5 held, Spend(8) returns false and 5
        // remains.
        if(instance.hackerResource < amount)
        {
            return false;
        }
        instance.hackerResource -= amount;

        return true;
    }

    public static void RegisterNode(Node node)
    {
        instance.nodes.Add(node);
    }

    public static void RegisterConnection(NodeConnection connection)
    {
        instance.connections.Add(connection);
    }

    public static void RegisterSeeker(SeekerAI seeker)
    {
        instance.seekers.Add(seeker);
    }

    public static void TogglePause()
    {
        instance.isPaused = !instance.isPaused;
        PlayerController.SetPausedState(instance.isPaused);
        print("setting paused to " + instance.isPaused.ToString());
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Start()
    {
        textInput = GameObject.FindWithTag("TextField").GetComponent<TextInput>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!textInput.inputField.isFocused && Input.GetKeyDown(KeyCode.Space))
        {
            TogglePause();
        }
        if (!textInput.inputField.isFocused && Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        if(isPaused)
        {
            return;
        }
        nodes.GameUpdate();
        connections.GameUpdate();
        seekers.GameUpdate();

        tickProgress += Time.deltaTime;
        if (tickProgress >= secondsPerTick)
        {
            nodes.GameTick();
            connections.GameTick();
            seekers.GameTick();
            // Subtracting keeps leftover time: with secondsPerTick 1 and progress 1.3, one tick
            // runs and 0.3 carries over, and at most one tick happens per frame.
            tickProgress -= secondsPerTick;
        }
    }
}
