/*
 * Spawns one copy of the indicator prefab at this object's position and rotation at scene start,
 * while Awake caches the prefab's ConnectionIndicator.
 */
using UnityEngine;

public class ConnectionIndicatorSpawner : MonoBehaviour
{
    [SerializeField] private GameObject indicator;
    private ConnectionIndicator indicatorScript;
    private void Awake()
    {
        indicatorScript = indicator.GetComponent<ConnectionIndicator>();   
    }
    void Start()
    {
        Instantiate(indicator, transform.position, transform.rotation);
    }

}
