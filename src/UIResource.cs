/*
 * Shows the resource count each frame and the action costs once at start, and reveals a victory or
 * defeat message with a sound event and a pause toggle. Static Victory and Defeat forward to the
 * most recently enabled instance, so other scripts can end the game without holding a reference.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIResource : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI resourceDisp;
    [SerializeField]
    private TextMeshProUGUI costsDisp;

    [SerializeField]
    private Node pcNode;

    [SerializeField]
    private Node dbNode;
    [SerializeField]
    private GameObject victoryText;
    [SerializeField]
    private GameObject defeatText;

    private static UIResource instance;

    void OnEnable()
    {
        instance = this;
    }

    public static void Victory()
    {
        instance.DisplayVictory();
    }

    public static void Defeat()
    {
        instance.DisplayDefeat();
    }

    void Start() {
        victoryText.SetActive(false);
        defeatText.SetActive(false);

        // Costs are read once here, so later changes to them are not reflected in the display.
        costsDisp.text =
            string.Format("Costs:\nHack (PC): {0}\nHack (DB): {1}\nPing: {2}\nProxy: {3}",
                pcNode.HackCost, dbNode.HackCost, PlayerController.Instance.PingCost, PlayerController.Instance.ProxyCost);
    }

    public void DisplayVictory()
    {
        victoryText.SetActive(true);
        AkSoundEngine.PostEvent("play_ui_game_victory", this.gameObject);
        GameManager.TogglePause();
    }

    public void DisplayDefeat()
    {
        defeatText.SetActive(true);
        AkSoundEngine.PostEvent("play_ui_game_defeat", this.gameObject);
        GameManager.TogglePause();
    }

    void Update() {
        resourceDisp.text = string.Format("Resources: {0}", GameManager.GetResourceCount());
    }
}
