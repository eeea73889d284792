/*
 * Runs a command line with prefix autocomplete: each edit shows the first stored command that
 * starts with the typed text, Tab cycles through the other matches, and submitting runs whichever
 * command the suggestion shows, not the typed text. Return focuses the field when it is unfocused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TextInput : MonoBehaviour {
    public InputField inputField;
    public Text autocomplete;
    /// <summary>
    /// The six entries are compared by index in EnteredText, so their order pairs the su and sudo
    /// forms of ping, hack and proxy.
    /// </summary>
    List<string> commands = new List<string>();

    int currentScroll;

    void Start() {
        currentScroll = 0;
        commands.Add("su ping");
        commands.Add("sudo ping");
        commands.Add("su hack");
        commands.Add("sudo hack");
        commands.Add("su proxy");
        commands.Add("sudo proxy");
    }

    void Update()
    {
        if (!inputField.isFocused && Input.GetKeyDown(KeyCode.Return)) // Select the input field on Return
        { inputField.Select(); }

        if (inputField.isFocused && Input.GetKeyDown(KeyCode.Tab))
        { SwapResults(); }
    }

    // Subscribe to events from 'inputField'
    void Awake() {
        inputField.onValueChanged.AddListener(OnInputValueChanged);
        inputField.onSubmit.AddListener(EnteredText);
    }

    void OnInputValueChanged(string newText) {
        ClearResults();
        // Resetting the scroll makes each new edit start from the first match.
        currentScroll = 0;
        if (newText.Length > 0) { FillResults(GetResults(newText)); }
    }

    void ClearResults() {
        autocomplete.text = "";
    }

    void FillResults(List<string> results) {
        // The modulo wraps the cycling; for example, with two matches a scroll of 3 shows the
        // second one.
        if (results.Count > 0) { autocomplete.text = results[currentScroll % results.Count]; }
    }

    void SwapResults() {
        ClearResults();
        currentScroll++;
        if (inputField.text.Length > 0) { FillResults(GetResults(inputField.text)); }
    }

    List<string> GetResults(string input) {
        // An empty input would match every command, which is why callers skip it.
        return commands.FindAll(delegate (string str) { return str.IndexOf(input) == 0; }); //return strings that start with input
    }

    void EnteredText(string text) {
        // An empty suggestion matches no command, so nothing runs.
        string target = autocomplete.text; // our resulting command
        print("Entered: \"" + text + "\", autocomplete was \"" + autocomplete.text + "\"");

        inputField.text = "";

        if (target == commands[0] || target == commands[1])
        {
            TriggerPing();
        }

        if (target == commands[2] || target == commands[3])
        {
            TriggerHack();
        }

        if (target == commands[4] || target == commands[5])
        {
            TriggerProxy();
        }
    }

    void TriggerPing () {
        print("Trigged Ping");
        PlayerController.Ping();
    }

    void TriggerHack() {
        print("Trigged Hack");
        PlayerController.Hack();
    }

    void TriggerProxy() {
        print("Trigged Proxy");
        PlayerController.Proxy();
    }
}
