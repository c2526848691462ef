// Stand-in for Unity (not the engine): the Input System's actions asset (.inputactions JSON, maps and actions) and references.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        // Every action with the name of its map.
        [NonSerialized] internal readonly List<(string map, InputAction action)> actions = new List<(string, InputAction)>();
        // The JSON it was read from, so PlayerInput can have its own copy.
        [NonSerialized] private string _json;

        /// <summary>"Map/Action", or an action name searched in every map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Only names are matched here, ignoring case, so an action id never matches in this
            // stub, although Unity's FindAction also accepts ids.
            int slash = actionNameOrId.IndexOf('/');
            string mapName = slash < 0 ? null : actionNameOrId.Substring(0, slash);
            string actionName = actionNameOrId.Substring(slash + 1);
            foreach (var (map, action) in actions)
                if ((mapName == null || Same(map, mapName)) && Same(action.name, actionName)) return action;
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'", nameof(actionNameOrId));
            return null;
        }

        public void Enable()
        {
            foreach (var (_, action) in actions) action.Enable();
        }

        public void Disable()
        {
            foreach (var (_, action) in actions) action.Disable();
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        internal InputActionAsset Clone() => FromJson(_json);

        /// <summary>Reads Unity's .inputactions JSON: maps, actions, bindings and 2D-vector composites.</summary>
        public static InputActionAsset FromJson(string json)
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            var asset = new InputActionAsset { name = Text(root, "name"), _json = json };
            foreach (var mapJson in Items(root, "maps"))
            {
                var map = new List<InputAction>();
                foreach (var actionJson in Items(mapJson, "actions"))
                    map.Add(new InputAction(Text(actionJson, "name"), Text(actionJson, "type") == "Button",
                        Text(actionJson, "expectedControlType")));
                Binding composite = null;
                foreach (var bindingJson in Items(mapJson, "bindings"))
                {
                    if (Flag(bindingJson, "isPartOfComposite"))
                    {
                        composite?.AddPart(Text(bindingJson, "name"), Text(bindingJson, "path"));
                        continue;
                    }
                    var binding = new Binding(Text(bindingJson, "path"), Flag(bindingJson, "isComposite"));
                    composite = Flag(bindingJson, "isComposite") ? binding : null;
                    map.Find(action => Same(action.name, Text(bindingJson, "action")))?.bindings.Add(binding);
                }
                foreach (var action in map) asset.actions.Add((Text(mapJson, "name"), action));
            }
            return asset;
        }

        private static string Text(JsonElement element, string property) =>
            element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : "";

        private static bool Flag(JsonElement element, string property) =>
            element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.True;

        private static IEnumerable<JsonElement> Items(JsonElement element, string property)
        {
            if (!element.TryGetProperty(property, out var array) || array.ValueKind != JsonValueKind.Array) yield break;
            foreach (var item in array.EnumerateArray()) yield return item;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        [NonSerialized] private InputAction _action;

        public InputAction action => _action;

        public static InputActionReference Create(InputAction action) => new InputActionReference { _action = action };
    }
}
