// Stand-in for Unity (not the engine): Input System action maps, the actions asset (.inputactions JSON) and references.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        internal InputActionMap(string name) => this.name = name;

        public string name { get; }
        public IReadOnlyList<InputAction> actions => _actions;

        internal void Add(InputAction action) => _actions.Add(action);

        public InputAction FindAction(string actionName, bool throwIfNotFound = false)
        {
            foreach (var action in _actions)
                if (string.Equals(action.name, actionName, StringComparison.OrdinalIgnoreCase)) return action;
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionName}' in map '{name}'", nameof(actionName));
            return null;
        }

        public void Enable()
        {
            foreach (var action in _actions) action.Enable();
        }

        public void Disable()
        {
            foreach (var action in _actions) action.Disable();
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        [NonSerialized] internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        // The JSON it was read from, so PlayerInput can have its own copy.
        [NonSerialized] private string _json;

        /// <summary>"Map/Action", or an action name searched in every map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            string mapName = slash < 0 ? null : actionNameOrId.Substring(0, slash);
            string actionName = actionNameOrId.Substring(slash + 1);
            foreach (var map in maps)
            {
                if (mapName != null && !string.Equals(map.name, mapName, StringComparison.OrdinalIgnoreCase)) continue;
                var action = map.FindAction(actionName);
                if (action != null) return action;
            }
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'", nameof(actionNameOrId));
            return null;
        }

        public void Enable()
        {
            foreach (var map in maps) map.Enable();
        }

        public void Disable()
        {
            foreach (var map in maps) map.Disable();
        }

        internal InputActionAsset Clone() => FromJson(_json);

        /// <summary>Reads Unity's .inputactions JSON: maps, actions, bindings and 2D-vector composites.</summary>
        public static InputActionAsset FromJson(string json)
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            var asset = new InputActionAsset { name = Text(root, "name"), _json = json };
            foreach (var mapJson in Items(root, "maps"))
            {
                var map = new InputActionMap(Text(mapJson, "name"));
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
                    map.FindAction(Text(bindingJson, "action"))?.bindings.Add(binding);
                }
                asset.maps.Add(map);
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
