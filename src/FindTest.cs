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
        string starr = "";
        foreach (string a in list)
        {
            // Gives e.g. "4=>9=>58=>", with a trailing arrow.
            starr += a + "=>";
        }
        Debug.LogError(starr);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
