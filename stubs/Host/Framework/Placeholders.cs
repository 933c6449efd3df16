// Stand-in for the main app's window and panel bundles (not the app's code). The art is missing, so a bundle loads
// as a blank prefab object (UIPanel.cs). Where the code needs more of a prefab than a name, the placeholder bundle
// StreamingAssets/Prefabs/<bundle>.json holds just that, keyed by a node's path in the prefab ("" the root, "*" stands for one
// name, "**/" for any number of them), and a node gets its entry when Find makes it on first use:
//   "children": n                   n blank child nodes named 0 to n-1, for code that counts and indexes them;
//   "spine": {"anim": ["event"]}    the events that the node's skeleton raises at that animation's end ("*": any other);
//   "start": "anim"                 the animation that the node's skeleton plays (looping) from the start;
//   "hidden": true                  a node that the prefab keeps hidden until the code shows it, for code that reads it;
//   "toggleGroup": true             the node's toggle is one of the group on its parent (tabs: one is on at a time);
//   "atlases": {"atlas": n}         the node's ObjectCache holds n blank sprites of that atlas, for code that counts them;
//   "for": "File.cs:line"           the line of code that the entry answers (not read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DummyWorld
{
    static class Placeholders
    {
        /// <summary>What the bundle's placeholder gives each node made in it, or null when it holds nothing.</summary>
        public static Action<GameObject, string> For(string bundle)
        {
            var file = Path.Combine(Application.streamingAssetsPath, "Prefabs", bundle + ".json");
            if (!File.Exists(file)) return null;
            var entries = new List<(Regex, JsonObject)>();
            foreach (var kv in JsonNode.Parse(File.ReadAllText(file)).AsObject())
                entries.Add((new Regex("^" + Regex.Escape(kv.Key).Replace(@"\*\*/", "(.*/)?").Replace(@"\*", "[^/]*") + "$"), kv.Value.AsObject()));
            return (node, path) =>
            {
                foreach (var (pattern, entry) in entries)
                    if (pattern.IsMatch(path)) Give(node, entry);
            };
        }

        static void Give(GameObject node, JsonObject entry)
        {
            for (int i = 0; i < ((int?)entry["children"] ?? 0); i++) node.transform.Find(i.ToString());
            if ((bool?)entry["hidden"] == true) node.SetActive(false);
            if (entry["spine"] is JsonObject spine)
            {
                var data = new SkeletonDataAsset { name = node.name };
                foreach (var kv in spine) data.Events[kv.Key] = kv.Value.AsArray().Select(e => (string)e).ToArray();
                node.GetComponent<SkeletonGraphic>().skeletonDataAsset = data;
            }
            if (entry["start"] != null) node.GetComponent<SkeletonGraphic>().startingAnimation = (string)entry["start"];
            if ((bool?)entry["toggleGroup"] == true) node.GetComponent<Toggle>().group = node.transform.parent.GetComponent<ToggleGroup>();
            if (entry["atlases"] is JsonObject atlases)
                foreach (var kv in atlases) node.GetComponent<ObjectCache>().AtlasSpriteCounts[kv.Key] = (int)kv.Value;
        }
    }
}
