/*
 * Serializable data class whose only field is a Name string.
 */
using UnityEngine;

namespace IXRALIX
{
    [System.Serializable]
    public class BuildingData
    {
        public string Name;
}
}
