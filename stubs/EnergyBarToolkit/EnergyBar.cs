// Stand-in for the Energy Bar Toolkit package: a bar holds its value, and the spawner makes the bar
// for its object when the object wakes.
using System;
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public float ValueF = 1f;
}

namespace EnergyBarToolkit
{
    public class EnergyBarSpawnerUGUI : MonoBehaviour
    {
        [NonSerialized] public EnergyBar instance;

        void Awake()
        {
            var bar = new GameObject(name + " bar");
            bar.transform.SetParent(transform, false);
            instance = bar.AddComponent<EnergyBar>();
        }
    }
}
