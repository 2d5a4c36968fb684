// Stand-in for the Unity engine: the project settings a Unity project keeps in its
// ProjectSettings folder (layer names, sorting layers, tags, player names and version), here
// plain data that the scene code fills before it builds; and the engine types that read them:
// LayerMask and SortingLayer.
using System;
using System.Collections.Generic;

namespace UnityEngine.PlayerLoop
{
    /// <summary>The project's settings; GameScene fills them before building the scene.</summary>
    public static class ProjectSettings
    {
        /// <summary>The 32 layer names (Tags and Layers); an empty name is an unused layer.</summary>
        public static string[] layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        };

        /// <summary>The sorting layers, back to front; "Default" must be among them.</summary>
        public static string[] sortingLayers = { "Default" };

        public static string[] tags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

        public static string companyName = "DefaultCompany";
        public static string productName = "Game";
        public static string version = "1.0";
    }
}

namespace UnityEngine
{
    using UnityEngine.PlayerLoop;

    [Serializable]
    public partial struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The layer's index, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            var names = ProjectSettings.layers;
            for (int i = 0; i < names.Length && i < 32; i++)
                if (names[i] == layerName) return i;
            return -1;
        }

        /// <summary>The mask of the named layers; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }

    /// <summary>A sorting layer: its unique id (0 for "Default").</summary>
    public partial struct SortingLayer
    {
        private int m_Id;

        public int id => m_Id;

        public static SortingLayer[] layers
        {
            get
            {
                var names = ProjectSettings.sortingLayers;
                var result = new SortingLayer[names.Length];
                for (int i = 0; i < names.Length; i++) result[i] = new SortingLayer { m_Id = IdOf(names[i]) };
                return result;
            }
        }

        /// <summary>A layer's id is fixed by its name, as Unity fixes it when the layer is made.</summary>
        private static int IdOf(string layerName)
        {
            if (layerName == "Default") return 0;
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in layerName) h = (h ^ c) * 16777619;
                return (int)(h & 0x7fffffff) | 1;
            }
        }

        /// <summary>The id of the named layer, or 0 when there is none.</summary>
        public static int NameToID(string name)
        {
            if (name == null) return 0;
            foreach (var n in ProjectSettings.sortingLayers)
                if (n == name) return IdOf(n);
            return 0;
        }

        /// <summary>The name of the layer with that id, or "&lt;unknown layer&gt;".</summary>
        public static string IDToName(int id)
        {
            foreach (var n in ProjectSettings.sortingLayers)
                if (IdOf(n) == id) return n;
            return "<unknown layer>";
        }

        /// <summary>The layer's place in the back-to-front order, counted from "Default" (0; also for an unknown id).</summary>
        public static int GetLayerValueFromID(int id)
        {
            var names = ProjectSettings.sortingLayers;
            int index = Array.IndexOf(names, IDToName(id));
            return index < 0 ? 0 : index - Math.Max(0, Array.IndexOf(names, "Default"));
        }
    }
}
