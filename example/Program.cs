using System;
using System.Reflection;
using ServersideQoL;
using ServersideQoL.AutoStore;
using ServersideQoL.Processors;
using UnityEngine;

namespace NoVehicleAutoStore.Example
{
    // Does the hosts' part: the loader's, then ServersideQoL's asking its processors about prefabs.
    public static class Program
    {
        public static (GameObject Chest, GameObject Cart, GameObject Ship, GameObject Rock) Prefabs()
        {
            var chest = new GameObject("Chest");
            chest.AddComponent<Container>();
            // The cart's Vagon and Container sit on an inactive child.
            var cart = new GameObject("Cart");
            var body = new GameObject("Body");
            body.AddComponent<Vagon>();
            body.AddComponent<Container>();
            body.transform.SetParent(cart.transform);
            body.SetActive(false);
            var ship = new GameObject("Ship");
            ship.AddComponent<Ship>();
            ship.AddComponent<Container>();
            return (chest, cart, ship, new GameObject("Rock"));
        }

        // ServersideQoL is a hard dependency, so it is loaded before the plug-in.
        public static void Load()
        {
            Assembly.Load("ServersideQoL");
            new GameObject("BepInEx").AddComponent<Plugin>();
        }

        public static void Main()
        {
            Load();
            var prefabs = Prefabs();
            foreach (GameObject prefab in new[] { prefabs.Chest, prefabs.Cart, prefabs.Ship, prefabs.Rock })
                foreach (Processor processor in new Processor[] { new ContainerRegistryProcessor(), new ContainerProcessor() })
                    Console.WriteLine($"{prefab.name}, {processor.GetType().Name}: " +
                                      processor.InitializePrefabInfoInternal(new PrefabInfo(prefab)));
        }
    }
}
