/*
 * Stops ServersideQoL's auto-pickup, and optionally its auto-sorting, from using carts and ships
 * as containers. Awake reads three config switches, finds ServersideQoL's prefab-initialization
 * method by reflection and attaches a Harmony postfix to it. The postfix runs after every call of
 * that method and turns an accepted prefab into a rejected one when it belongs to the registry
 * processor, or to the sort processor with ExcludeFromAutoSort on, and contains a Vagon or Ship
 * component.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace NoVehicleAutoStore
{
    /// <summary>
    /// BepInEx loads this plugin only when both dependencies are present.
    /// </summary>
    [BepInPlugin(Guid, Name, Version)]
    [BepInDependency(ServersideQoLGuid, BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency(AutoStoreGuid, BepInDependency.DependencyFlags.HardDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Guid = "elralix.NoVehicleAutoStore";
        public const string Name = "No Vehicle AutoStore";
        public const string Version = "1.0.0";

        private const string ServersideQoLGuid = "ArgusMagnus.ServersideQoL";
        private const string AutoStoreGuid     = "ArgusMagnus.ServersideQoL.AutoStore";
        /// <summary>
        /// These full type names are compared with the runtime type of the patched instance to
        /// decide which processors are affected.
        /// </summary>
        private const string RegistryProcessor = "ServersideQoL.Processors.ContainerRegistryProcessor";
        private const string SortProcessor     = "ServersideQoL.AutoStore.ContainerProcessor";

        internal static ManualLogSource Log;
        internal static ConfigEntry<bool> ExcludeCarts;
        internal static ConfigEntry<bool> ExcludeShips;
        internal static ConfigEntry<bool> ExcludeFromAutoSort;

        private static PropertyInfo _prefabProperty;
        /// <summary>
        /// Keys have the form "processor|prefab name", so each exclusion is logged once per
        /// processor even when the postfix sees the same prefab again.
        /// </summary>
        private static readonly HashSet<string> Logged = new HashSet<string>();

        private void Awake()
        {
            Log = Logger;

            ExcludeCarts = Config.Bind("General", "ExcludeCarts", true,
                "Телеги не участвуют в автоподборе ServersideQoL (с земли и эмоцией). " +
                "Применяется после перезапуска.");
            ExcludeShips = Config.Bind("General", "ExcludeShips", true,
                "Корабли не участвуют в автоподборе ServersideQoL (с земли и эмоцией). " +
                "Применяется после перезапуска.");
            ExcludeFromAutoSort = Config.Bind("General", "ExcludeFromAutoSort", true,
                "Исключённые телеги и корабли также не сортируются автоматически. " +
                "Применяется после перезапуска.");

            // If the type or the method cannot be found, the plugin only logs a warning and
            // patches nothing.
            Type processorType = AccessTools.TypeByName("ServersideQoL.Processor");
            MethodInfo initialize = processorType == null
                ? null
                : AccessTools.Method(processorType, "InitializePrefabInfoInternal");
            if (initialize == null)
            {
                Log.LogWarning("ServersideQoL не найден или изменился (нет Processor.InitializePrefabInfoInternal); мод ничего не делает.");
                return;
            }

            // The PrefabInfo type is taken from the method's first parameter, and its Prefab
            // getter is kept for the postfix to call.
            Type prefabInfoType = initialize.GetParameters()[0].ParameterType;
            _prefabProperty = AccessTools.Property(prefabInfoType, "Prefab");
            if (_prefabProperty == null)
            {
                Log.LogWarning("ServersideQoL изменился (нет PrefabInfo.Prefab); мод ничего не делает.");
                return;
            }

            var harmony = new Harmony(Guid);
            harmony.Patch(initialize,
                postfix: new HarmonyMethod(typeof(Plugin), nameof(InitializePrefabInfoPostfix)));

            Log.LogInfo($"Автосбор ServersideQoL отключён: телеги {(ExcludeCarts.Value ? "да" : "нет")}, корабли {(ExcludeShips.Value ? "да" : "нет")}, " +
                        $"сортировка {(ExcludeFromAutoSort.Value ? "да" : "нет")}.");
        }

        /// <summary>
        /// Harmony binds these arguments by name, so prefabInfo must match the patched method's
        /// parameter name. Setting __result to false rejects the prefab.
        /// </summary>
        private static void InitializePrefabInfoPostfix(object __instance, object prefabInfo, ref bool __result)
        {
            // The postfix can only turn true into false, so prefabs already rejected stay
            // rejected.
            if (!__result || __instance == null || prefabInfo == null) return;

            string processor = __instance.GetType().FullName;
            bool registry = processor == RegistryProcessor;
            // With ExcludeFromAutoSort off, the sort processor passes through unchanged. Every
            // other processor type is always left alone.
            if (!registry && !(processor == SortProcessor && ExcludeFromAutoSort.Value)) return;

            try
            {
                // A value that is not a GameObject becomes null here, and the result stays true.
                var prefab = _prefabProperty.GetValue(prefabInfo, null) as GameObject;
                if (prefab is null || !IsExcludedVehicle(prefab)) return;

                __result = false;
                // HashSet.Add returns false for a key already present, which suppresses repeat
                // messages.
                if (Logged.Add(processor + "|" + prefab.name))
                    Log.LogInfo($"{prefab.name}: исключён из {(registry ? "автоподбора" : "автосортировки")}.");
            }
            catch (Exception e)
            {
                // An exception thrown before the assignment leaves the prefab accepted.
                Log.LogError($"Ошибка проверки префаба: {e}");
            }
        }

        /// <summary>
        /// Passing true makes the child search include inactive objects as well.
        /// </summary>
        private static bool IsExcludedVehicle(GameObject prefab)
        {
            if (ExcludeCarts.Value && prefab.GetComponentInChildren<Vagon>(true) != null) return true;
            if (ExcludeShips.Value && prefab.GetComponentInChildren<Ship>(true) != null) return true;
            return false;
        }
    }
}
