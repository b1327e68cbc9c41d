// Plain stand-in for ServersideQoL, the server mod that Plugin patches: each processor answers
// whether a prefab is one of its containers, that is, holds a Container anywhere under it.
using UnityEngine;

namespace ServersideQoL
{
    public sealed class PrefabInfo
    {
        public PrefabInfo(GameObject prefab) { Prefab = prefab; }

        public GameObject Prefab { get; }
    }

    public class Processor
    {
        public bool InitializePrefabInfoInternal(PrefabInfo prefabInfo) =>
            prefabInfo.Prefab.GetComponentInChildren<Container>(true) != null;
    }
}

namespace ServersideQoL.Processors { public sealed class ContainerRegistryProcessor : ServersideQoL.Processor { } }

namespace ServersideQoL.AutoStore { public sealed class ContainerProcessor : ServersideQoL.Processor { } }
