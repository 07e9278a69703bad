/*
 * Builds a waypoint graph from the direct children of a Transform and finds a route between two
 * waypoints with a greedy walk that can back up. Each child name is a comma list: the first entry
 * is the node's key, and the rest are keys of the nodes it links to. GetPathWay seeds a list with
 * the start node's full name and hands it to BStartFind. BStartFind then moves, one call at a
 * time, to the linked node that scores lowest, marks nodes with no usable link as dead, and backs
 * up. The route holds full child names, so keys are recovered by splitting at the first comma.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FindWayPath
{

    /// <summary>
    /// 路径
    /// </summary>
    private Dictionary<string, Node> allNode;

    public FindWayPath(Transform _tran)
    {
        allNode = new Dictionary<string, Node>();
        foreach (Transform tran in _tran)
        {
            Node node = new Node();           
            node.name = tran.name;
            node.pos = tran.position;

            // For example, the name "4,5,12" gives the key "4" and the links "5" and "12".
            string[] names = tran.name.Split(',');

            node.findWay = new List<string>();

            for(int i = 0; i < names.Length; i++)
            {
                if (i == 0)
                    node.findName = names[i];
                else
                    node.findWay.Add(names[i]);
            }
            // Dictionary.Add throws if two children share the same first entry.
            allNode.Add(node.findName, node);           
        }
    }

    private Node GetNodeInPath(string _key)
    {
        Node node = null;
        // An unknown key leaves node null, so GetPathName and GetPathPos throw when they read its
        // fields.
        allNode.TryGetValue(_key, out node);
        return node;
    }

    /// <summary>
    /// 获取锚点名称
    /// </summary>
    public string GetPathName(string _key)
    {
        return GetNodeInPath(_key).name;
    }
    /// <summary>
    /// 获取锚点位置
    /// </summary>
    public Vector3 GetPathPos(string _key)
    {
        return GetNodeInPath(_key).pos;
    }

    /// <summary>
    /// 获取点名
    /// </summary>
    private string GetDotFindName(string _str)
    {
        return _str.Split(',')[0];
    }

    /// <summary>
    /// 获取路径
    /// </summary>
    public List<string> GetPathWay(string _start,string _end)
    {
        // Entries are full child names, not keys.
        List<string> way = new List<string>();//实际路径
        Node startNode = GetNodeInPath(_start);
        way.Add(startNode.name); //添加起点
        List<string> deadWays = new List<string>();//寻路路端
        Node endNode =  GetNodeInPath(_end);
        // Fills way between the start and end names added around this call; a search that finds
        // no route empties way, and the end is not added.
        BStartFind(_start, _end, startNode.pos, endNode.pos, way, deadWays, 0);
        if (way.Count > 0)
        {
            way.Add(endNode.name); //添加终点
        }

        return way;
    }

    /// <summary>
    /// 获取路线
    /// </summary>
    private void BStartFind(string _start, string _end, Vector3 _sPos, Vector3 _ePos, List<string> _path, List<string> _deadWays, int _move)
    {

        // Every call counts, including calls that back up, so a long walk or a long back-up
        // empties the route, and GetPathWay then returns an empty list.
        if (_move > 1000)
        {
            Debug.LogError("此次寻路路径超过1000错误");
            _path.Clear();
            return;
        }

        _move++;

        string shortest = "";
        // A neighbour is only chosen if its score is below 1000, so a far-off neighbour counts as
        // no neighbour.
        float fShort = 1000;


        Node start = GetNodeInPath(_start);

        List<string> findWay = start.findWay;

        for (int i = 0; i < findWay.Count; i++)
        {
            string _str = findWay[i];
            // When the end is a link of the current node, the walk stops here, even before the
            // other links are scored, and GetPathWay appends the end.
            if (_str == _end)
            {
                return;
            }

            Node node = GetNodeInPath(_str);

            // A candidate must not already be on the route or marked dead, and its key must not
            // contain "door" anywhere.
            if (!_path.Contains(node.name) && !node.findName.Contains("door") && !_deadWays.Contains(node.name))
            {
                float toEnd = Vector3.Distance(node.pos, _ePos);
                float toStart = Vector3.Distance(node.pos, _sPos);
                // The score favours nodes near the straight line from start to end. With the start
                // at (0,0,0) and the end at (10,0,0), a node at (3,0,0) scores 3+7=10, while a
                // node at (3,4,0) scores 5+8.06≈13.06.
                float value = toEnd + toStart;
                if (start.findName == "106")
                {
                    Debug.Log(_str + "  " + value);
                }

                if (value < fShort)
                {
                    fShort = value;
                    shortest = node.findName;
                }
            }
        }

        if (shortest == "")
        {
            // A dead node is never entered again during this search.
            _deadWays.Add(start.name);
            _path.Remove(start.name);
            // Backing out of the start node leaves no route.
            if (_path.Count == 0)
            {
                return;
            }
            // The walk backs up to the node now last on the route, using its key, and scores that
            // node's links again.
            BStartFind(_path[_path.Count - 1].Split(',')[0], _end, _sPos, _ePos, _path, _deadWays, _move);
        }
        else
        {
            Node snode = GetNodeInPath(shortest);
            
            // The route is extended before the recursive call, so the chosen node counts as
            // visited in every later step.
            _path.Add(snode.name);
            BStartFind(snode.findName, _end, _sPos, _ePos, _path,_deadWays, _move);
        }
    }

    /// <summary>
    /// 路径修正
    /// </summary>
    private void PathCorrection(List<string> _path,int _sign)
    {
        if (_sign < 2) return;

        for (int i = _sign; i >= 2; i--)
        {
            Node node = GetNodeInPath(GetDotFindName(_path[i]));
            for (int j = 0; j < i-1; j++)
            {
                Node one = GetNodeInPath(GetDotFindName(_path[j]));
                if (one.findWay.Contains(node.findName))
                {
                    Debug.LogError(node.name +"  " + one.name);
                    for(int k = i - 1; k > j; k--)
                    {
                        _path.Remove(_path[k]);
                    }
                    PathCorrection(_path, j);
                    return;
                }     
            }
        }
    }

    /// <summary>
    /// 路径节点
    /// </summary>
    private class Node
    {
        public string name;
        public string findName;
        public List<string> findWay; //通向的路径点
        public Vector3 pos;
    }

}
