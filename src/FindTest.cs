using System.Collections.Generic;
using UnityEngine;

public class FindTest:MonoBehaviour
{
    public FindWayPath path;
    public Transform findway;
    // Start is called before the first frame update
    void Start()
    {
        // Builds the graph from the direct children of findway.
        path = new FindWayPath(findway);

        List<string> list = path.GetPathWay("4", "58");
        string routeText = "";
        foreach (string node in list)
        {
            // Gives e.g. "4=>9=>58=>", with a trailing arrow.
            routeText += node + "=>";
        }
        Debug.LogError(routeText);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
