/*
 * Animates a marker that travels back and forth between two node transforms and leaves a trail
 * whose colors and material show the link's state. Connect aims at nodeA, waits connectionTime,
 * aims at nodeB, waits again, and then restarts itself through ReturnConnection, so the loop runs
 * for the object's lifetime while Update steps toward the current target. Nodes find an indicator
 * with ConnectsTheseNode and change its look through the public setters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionIndicator : MonoBehaviour
{
    [SerializeField] private Transform nodeA;
    [SerializeField] private Transform nodeB;
    [SerializeField] private Material normalMaterial;
    [SerializeField] private Material hackedMaterial;
    [SerializeField] private Material hackInProgressMaterial;
    [SerializeField] private float connectionTime = 0.4f;
    [SerializeField] private float connectionSpeed = 32f;
    Transform targetPoint;
    void Start()
    {
        // StartCoroutine runs Connect up to its first yield at once, so targetPoint is already set
        // when the first Update reads it.
        SetHidden();
        StartCoroutine(Connect());
        SetToNormal();
    }

    IEnumerator Connect()
    {
        this.targetPoint = nodeA;
        yield return new WaitForSeconds(connectionTime);
        this.targetPoint = nodeB;
        yield return new WaitForSeconds(connectionTime);
        Invoke("ReturnConnection", 0f);
    }

    /// <summary>
    /// Matches by GameObject instance ID in either order, so the pairs (A, B) and (B, A) both
    /// return true.
    /// </summary>
    public bool ConnectsTheseNode(Node otherA, Node otherB)
    {
        print("nodeA: " + nodeA.name + ", nodeB: " + nodeB.name);
        print("otherA: " + otherA.name + ", otherB: " + otherB.name);
        if (nodeA.gameObject.GetInstanceID() == otherA.gameObject.GetInstanceID() &&
            nodeB.gameObject.GetInstanceID() == otherB.gameObject.GetInstanceID())
        {
            return true;
        }
        else if (nodeA.gameObject.GetInstanceID() == otherB.gameObject.GetInstanceID() &&
            nodeB.gameObject.GetInstanceID() == otherA.gameObject.GetInstanceID())
        {
            return true;
        }
        return false;
    }

    public void SetToHacked() {
        print("set to green");
        GetComponent<TrailRenderer>().startColor = Color.green;
        GetComponent<TrailRenderer>().endColor = Color.green;
        GetComponent<TrailRenderer>().material = hackedMaterial;
    }

    public void SetToNormal() {
        GetComponent<TrailRenderer>().startColor = Color.white;
        GetComponent<TrailRenderer>().endColor = Color.white;
        GetComponent<TrailRenderer>().material = normalMaterial;
    }

    public void SetToHacking() {
        print("set to blue");
        GetComponent<TrailRenderer>().startColor = Color.blue;
        GetComponent<TrailRenderer>().endColor = Color.blue;
        GetComponent<TrailRenderer>().material = hackInProgressMaterial;
    }

    public void SetVisible() {
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<TrailRenderer>().enabled = true;
        // Each call posts a looping ambient sound event.
        AkSoundEngine.PostEvent("play_amb_connection_emitter_loop", gameObject);
    }

    public void SetHidden() {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<TrailRenderer>().enabled = false;
    }

    void Update()
    {
        float step = connectionSpeed * Time.deltaTime;
        // Moves at most connectionSpeed units per second and stops exactly on the target instead
        // of overshooting it.
        transform.position = Vector3.MoveTowards(transform.position, targetPoint.position, step);
    }

    void ReturnConnection()
    {
        StartCoroutine(Connect());
    }
}
